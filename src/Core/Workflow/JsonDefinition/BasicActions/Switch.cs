/*
 * Holds a case name and named case workflows, mirrored into the payload as Case and Cases.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Runs the case that Case names; a Case written "$var" names the case by that variable's value.
    public class Switch : BaseAction
    {
        /// <summary>
        /// Written to the payload only by UpdateConditionInPayload or UpdatePayload, not when set.
        /// </summary>
        public string Case { get; set; }

        public Dictionary<string, WorkflowModel> Cases { get; private set; } = new Dictionary<string, WorkflowModel>();

        protected internal override JObject DefaultPayload() => new JObject
        {
            ["Case"] = "",
            ["Cases"] = new JObject()
        };

        public void AddCase(string name, WorkflowModel workflow)
        {
            // Adding an existing name replaces that case.
            Cases[name] = workflow;
            UpdateCasesInPayload();
        }

        public void UpdateConditionInPayload()
        {
            Payload["Case"] = Case;
        }

        public void UpdateCasesInPayload()
        {
            Payload["Cases"] = CasesToJObject(Cases);
        }

        public override void LoadFromPayload()
        {
            Case = (string)Payload["Case"];
            // Each case is parsed as a workflow nested in the owning one, so its actions share
            // that workflow's variables.
            Cases = ParseCases(Payload["Cases"]);
        }

        protected internal override void UpdatePayload()
        {
            UpdateConditionInPayload();
            UpdateCasesInPayload();
        }
    }
}
