/*
 * Action that starts an app, with PackageName defaulting to empty text.
 */
using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Starts the app PackageName.
    public class OpenApp : BaseAction
    {
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["PackageName"] = ""
        };
    }
}
