/*
 * Action that types text, with Text defaulting to empty.
 */
using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Types Text.
    public class SendText : BaseAction
    {
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["Text"] = ""
        };
    }
}
