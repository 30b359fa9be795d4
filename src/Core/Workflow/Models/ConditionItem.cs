/*
 * One comparison: Property against Value by Operator, joined to earlier ones by LogicalOperator.
 */
namespace Core.Workflow.Models
{
    public class ConditionItem
    {
        public string Property { get; set; }
        public string Operator { get; set; }
        public string Value { get; set; }
        public string LogicalOperator { get; set; }
    }
}
