/*
 * Action that waits, defaulting to a one-second pause.
 */
using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Waits Milliseconds.
    public class Delay : BaseAction
    {
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["Milliseconds"] = 1000
        };
    }
}
