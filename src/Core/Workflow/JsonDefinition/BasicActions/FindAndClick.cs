using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Finds ImageName (in ImageCaptured/) on the screen and taps its centre.
    public class FindAndClick : BaseAction
    {
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["ImageName"] = ""
        };
    }
}
