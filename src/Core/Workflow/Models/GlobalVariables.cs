/*
 * A named string value that actions read as "$Key" and SetVar writes.
 */
namespace Core.Workflow.Models
{
    public class GlobalVariables(string key, string value)
    {
        public string Key { get; set; } = key;
        public string Value { get; set; } = value;

        public override string ToString() => $"{Key}: {Value}";
    }
}
