/*
 * Holds the loop's conditions and one nested workflow, stored in the payload under Conditions and
 * Task.
 */
using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition.SubActions
{
    // Runs its "Task" workflow while its conditions hold.
    public class Loop : ConditionalAction
    {
        public WorkflowModel NestedWorkflow { get; set; }

        protected internal override JObject DefaultPayload() => new JObject
        {
            ["Conditions"] = new JArray(),
            ["Task"] = new WorkflowModel { Name = "Task" }.ToJObject()
        };

        public void UpdateWorkflowInPayload()
        {
            // With no nested workflow yet, an empty one is saved.
            Payload["Task"] = (NestedWorkflow ?? new WorkflowModel()).ToJObject();
        }

        public override void LoadFromPayload()
        {
            base.LoadFromPayload();
            // Parsed as nested in the owning workflow, so the body reads and writes that
            // workflow's variables.
            NestedWorkflow = ParseNestedWorkflow(Payload["Task"]);
        }

        protected internal override void UpdatePayload()
        {
            UpdateConditionsInPayload();
            UpdateWorkflowInPayload();
        }
    }
}
