/*
 * Editor control for an If workflow action, bound through its DataContext. When the DataContext
 * becomes an If, it loads the stored payload, shows the conditions list and makes sure "True" and
 * "Default" cases exist. Buttons add AND or OR conditions and remove the condition carried in a
 * row button's Tag. Input and operator edits write the conditions back to the payload. The case
 * buttons open a modal nested editor and then write the cases back. Every handler does nothing
 * until a DataContext change has set the bound If.
 */
using System.Windows;
using System.Windows.Controls;
using Core.Workflow;
using Core.Workflow.JsonDefinition;
using Core.Workflow.JsonDefinition.BasicActions;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for IfAction.xaml
    /// </summary>
    public partial class IfAction : UserControl
    {
        /// <summary>
        /// Set only by the DataContext handler and null until then, which is why each handler
        /// checks it first.
        /// </summary>
        private If _ifAction;
        public IfAction()
        {
            InitializeComponent();
            // Reacting to every DataContext change, not reading it once, rebinds the control when
            // it is reused for a different If.
            this.DataContextChanged += IfAction_DataContextChanged; // Handle DataContext changes
        }

        private void IfAction_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is If ifAction)
            {
                _ifAction = ifAction;
                // Must run before Conditions and Cases are read, so the list and the case checks
                // reflect the stored payload.
                _ifAction.LoadFromPayload();  // Load existing data

                ConditionsListView.ItemsSource = _ifAction.Conditions;


                // A null or empty Cases gets two new entries, "True" and "Default". Otherwise
                // existing entries only get display names, and a missing key is not added.
                if (_ifAction.Cases == null || _ifAction.Cases.Count == 0)
                {
                    _ifAction.AddCase("True", new WorkflowModel());
                    _ifAction.AddCase("Default", new WorkflowModel());
                }
                else
                {
                    if (_ifAction.Cases.ContainsKey("True"))
                    {
                        _ifAction.Cases["True"].Name = "True Case";
                    }
                    if (_ifAction.Cases.ContainsKey("Default"))
                    {
                        _ifAction.Cases["Default"].Name = "Default Case";
                    }
                }
            }
        }

        private void AddAndConditionButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ifAction != null)
            {
                // The new condition starts with an empty property, operator "Equal" and value
                // "true". Only the join word differs from the OR button.
                _ifAction.AddCondition("", "Equal", "true", "AND");  // Add AND condition
            }
        }

        private void AddOrConditionButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ifAction != null)
            {
                _ifAction.AddCondition("", "Equal", "true", "OR");  // Add OR condition
            }
        }

        private void RemoveCondition_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                // The row's button is expected to carry its ConditionItem in Tag. Any other Tag
                // fails the cast and is ignored.
                var condition = button.Tag as Core.Workflow.Models.ConditionItem;
                if (condition != null && _ifAction != null)
                {
                    _ifAction.RemoveCondition(condition);  // Remove condition
                }
            }
        }

        private void PropertyInput_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_ifAction != null)
            {
                // Rewrites all conditions into the payload, not just the edited one.
                _ifAction.UpdateConditionsInPayload(); // Update payload when focus is lost
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_ifAction != null)
            {
                _ifAction.UpdateConditionsInPayload(); // Update payload when operator changes
            }
        }

        private void EditTrueCaseButton_Click(object sender, RoutedEventArgs e)
        {
            if (_ifAction != null)
            {
                var nestedFlowEditor = new Views.NestedFlowEditor(_ifAction, "True", _ifAction.WorkflowModel);
                // ShowDialog blocks until the editor closes, so the following payload update sees
                // the edited case.
                nestedFlowEditor.ShowDialog();

                _ifAction.UpdateCasesInPayload();
            }
        }

        private void EditDefaultCaseButton_Click(object sender, RoutedEventArgs e)
        {

            if (_ifAction != null)
            {
                var nestedFlowEditor = new Views.NestedFlowEditor(_ifAction, "Default", _ifAction.WorkflowModel);
                nestedFlowEditor.ShowDialog();

                _ifAction.UpdateCasesInPayload();
            }

        }
    }
}
