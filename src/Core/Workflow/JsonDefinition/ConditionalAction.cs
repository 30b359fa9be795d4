/*
 * Gives an action an editable list of conditions kept in step with its payload. Adding or removing
 * writes the list back at once, and loading refills it from the payload.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.Workflow.Models;
using Newtonsoft.Json.Linq;

namespace Core.Workflow.JsonDefinition
{
    // An action whose payload holds "Conditions", joined left to right by their logical operators.
    public abstract class ConditionalAction : BaseAction
    {
        /// <summary>
        /// Get-only and refilled in place, so anything holding this collection keeps seeing the
        /// current list.
        /// </summary>
        public ObservableCollection<ConditionItem> Conditions { get; } = new ObservableCollection<ConditionItem>();

        public void AddCondition(string property, string @operator, string value, string logicalOperator)
        {
            Conditions.Add(new ConditionItem
            {
                Property = property,
                Operator = @operator,
                Value = value,
                LogicalOperator = logicalOperator
            });
            UpdateConditionsInPayload();
        }

        public void RemoveCondition(ConditionItem condition)
        {
            Conditions.Remove(condition);
            UpdateConditionsInPayload();
        }

        public void UpdateConditionsInPayload()
        {
            // Serializes each item's four properties, replacing the payload's previous array.
            Payload["Conditions"] = JArray.FromObject(Conditions);
        }

        public override void LoadFromPayload()
        {
            Conditions.Clear();
            // A payload without Conditions leaves the list empty.
            foreach (var condition in Payload["Conditions"]?.ToObject<List<ConditionItem>>() ?? new List<ConditionItem>())
            {
                Conditions.Add(condition);
            }
        }
    }
}
