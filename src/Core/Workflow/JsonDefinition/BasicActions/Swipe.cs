using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Swipes from X1, Y1 to X2, Y2 in Duration milliseconds.
    public class Swipe : BaseAction
    {
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["X1"] = 0,
            ["Y1"] = 0,
            ["X2"] = 0,
            ["Y2"] = 0,
            ["Duration"] = 300
        };
    }
}
