using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Sets Variable to true or false: whether ImageName is on the screen.
    public class IsExistImage : BaseAction
    {
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["ImageName"] = "",
            ["Variable"] = ""
        };
    }
}
