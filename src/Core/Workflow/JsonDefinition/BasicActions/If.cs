/*
 * Keeps its case workflows both as parsed objects in Cases and as JSON in the payload. Each change
 * to Cases is written back at once, and UpdatePayload rewrites conditions and cases before saving.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.BasicActions
{
    // Runs the "True" case when its conditions hold, else the "Default" case.
    public class If : ConditionalAction
    {
        public Dictionary<string, WorkflowModel> Cases { get; private set; } = new Dictionary<string, WorkflowModel>();

        /// <summary>
        /// New actions start with empty True and Default cases, the two keys that Device chooses
        /// between.
        /// </summary>
        protected internal override JObject DefaultPayload() => new JObject
        {
            ["Conditions"] = new JArray(),
            ["Cases"] = new JObject
            {
                ["True"] = new WorkflowModel { Name = "True Case" }.ToJObject(),
                ["Default"] = new WorkflowModel { Name = "Default Case" }.ToJObject()
            }
        };

        public void AddCase(string name, WorkflowModel workflow)
        {
            Cases[name] = workflow;
            UpdateCasesInPayload();
        }

        public void UpdateCasesInPayload()
        {
            Payload["Cases"] = CasesToJObject(Cases);
        }

        public override void LoadFromPayload()
        {
            base.LoadFromPayload();
            // Conditions load first through the base; each case is parsed as a workflow nested in
            // this action's workflow.
            Cases = ParseCases(Payload["Cases"]);
        }

        protected internal override void UpdatePayload()
        {
            UpdateConditionsInPayload();
            UpdateCasesInPayload();
        }
    }
}
