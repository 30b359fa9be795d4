using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Reads the screen region X, Y, Width, Height as text into Variable.
    public class ImageToText : BaseAction
    {
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["X"] = 0,
            ["Y"] = 0,
            ["Width"] = 0,
            ["Height"] = 0,
            ["Variable"] = ""
        };
    }
}
