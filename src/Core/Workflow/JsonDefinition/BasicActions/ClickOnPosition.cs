using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Taps the screen at X, Y.
    public class ClickOnPosition : BaseAction
    {
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["X"] = 0,
            ["Y"] = 0
        };
    }
}
