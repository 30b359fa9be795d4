using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Sets the global variable Variable to Value.
    public class SetVar : BaseAction
    {
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["Variable"] = "",
            ["Value"] = ""
        };
    }
}
