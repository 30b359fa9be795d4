/*
 * Action that stops an app, with PackageName defaulting to empty text.
 */
using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Force-stops the app PackageName.
    public class CloseApp : BaseAction
    {
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["PackageName"] = ""
        };
    }
}
