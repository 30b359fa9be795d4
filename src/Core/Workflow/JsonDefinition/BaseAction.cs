using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition
{
    public abstract class BaseAction
    {
        public Guid Id { get; set; }
        public string ActionName { get; set; }
        public string ActionType { get; set; }
        public JObject Payload { get; set; }
        public WorkflowModel WorkflowModel { get; set; }

        // The payload fields of a new action, with their default values.
        protected internal virtual JObject DefaultPayload() => new JObject();

        // Loads the members that an action keeps beside its payload (conditions, cases, nested workflows).
        public virtual void LoadFromPayload()
        {
        }

        // Writes those members back into the payload before the workflow is saved.
        protected internal virtual void UpdatePayload()
        {
        }

        protected WorkflowModel ParseNestedWorkflow(JToken json)
        {
            var workflow = new WorkflowModel();
            workflow.ParseWorkflow(json?.ToString() ?? "{}", true, WorkflowModel);
            return workflow;
        }

        protected Dictionary<string, WorkflowModel> ParseCases(JToken cases)
        {
            return (cases as JObject ?? new JObject()).Properties()
                .ToDictionary(p => p.Name, p => ParseNestedWorkflow(p.Value));
        }

        protected static JObject CasesToJObject(Dictionary<string, WorkflowModel> cases)
        {
            return new JObject(cases.Select(c => new JProperty(c.Key, c.Value.ToJObject())));
        }
    }
}
