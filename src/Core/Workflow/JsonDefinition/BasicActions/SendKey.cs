using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Presses the key that the editor recorded (Enter, Space, A, Back...).
    public class SendKey : BaseAction
    {
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["Key"] = ""
        };
    }
}
