/*
 * Code-behind for a WPF editor bound to a Loop workflow action. When its DataContext becomes a
 * Loop, it loads the stored conditions from the payload and shows them in ConditionsListView.
 * Buttons add AND or OR conditions or remove the row's condition, while focus loss and combo-box
 * changes write the conditions back through UpdateConditionsInPayload. The Edit Actions button
 * checks for a workflow model and a non-null Task entry in the payload, then opens a modal
 * NestedFlowEditor over the loop.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Core.Workflow;
using Core.Workflow.JsonDefinition;
using Core.Workflow.JsonDefinition.SubActions;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for LoopAction.xaml
    /// </summary>
    public partial class LoopAction : UserControl
    {
        /// <summary>
        /// Null until the DataContext is a Loop; each handler checks it, so clicks before binding
        /// do nothing.
        /// </summary>
        private Loop _loopAction;
        public LoopAction()
        {
            InitializeComponent();
            // Reacting to DataContext changes, rather than reading it once, lets the control
            // follow whatever Loop it is bound to later.
            this.DataContextChanged += LoopAction_DataContextChanged; // Handle DataContext changes
        }

        private void LoopAction_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or non-Loop DataContext leaves the previous _loopAction in place, so handlers
            // keep acting on the last bound loop.
            if (e.NewValue is Loop loopAction)
            {
                _loopAction = loopAction;
                // The payload is parsed before the list is bound, so the view shows the stored
                // conditions from the start.
                _loopAction.LoadFromPayload();  // Load existing data

                ConditionsListView.ItemsSource = _loopAction.Conditions;
            }
        }

        private void AddAndConditionButton_Click(object sender, RoutedEventArgs e)
        {
            if (_loopAction != null)
            {
                // New conditions start with an empty property, the Equal operator and the value
                // "true".
                _loopAction.AddCondition("", "Equal", "true", "AND");  // Add AND condition
            }
        }

        private void AddOrConditionButton_Click(object sender, RoutedEventArgs e)
        {
            if (_loopAction != null)
            {
                _loopAction.AddCondition("", "Equal", "true", "OR");  // Add OR condition
            }
        }

        private void RemoveCondition_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                // The remove button's Tag carries its row's ConditionItem; a missing or
                // differently typed Tag makes the click a no-op.
                var condition = button.Tag as Core.Workflow.Models.ConditionItem;
                if (condition != null && _loopAction != null)
                {
                    _loopAction.RemoveCondition(condition);  // Remove condition
                }
            }
        }

        private void PropertyInput_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_loopAction != null)
            {
                _loopAction.UpdateConditionsInPayload(); // Update payload when focus is lost
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loopAction != null)
            {
                _loopAction.UpdateConditionsInPayload(); // Update payload when operator changes
            }
        }

        private void EditActionsButton_Click(object sender, RoutedEventArgs e)
        {

            // Payload and WorkflowModel are both required because the nested editor is built from
            // the loop and its workflow model.
            if (_loopAction == null || _loopAction.Payload == null || _loopAction.WorkflowModel == null)
            {
                MessageBox.Show("Cannot open nested flow editor: Missing required information", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                var workflowModel = _loopAction.WorkflowModel;
                
                var payload = _loopAction.Payload;
                
                // Ensure the Task is initialized in the payload
                if (payload == null || !payload.ContainsKey("Task"))
                {
                    MessageBox.Show("Loop action missing Task information", "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                
                // A Task key holding null gets its own check, so the message tells it apart from a
                // missing key.
                if (payload["Task"] == null)
                {
                    MessageBox.Show("Loop action Task is null", "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                
                // Create the nested flow editor directly with the workflow model
                var nestedFlowEditor = new Views.NestedFlowEditor(_loopAction, null, workflowModel);
                // ShowDialog blocks this handler until the nested editor window is closed.
                nestedFlowEditor.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any exception from building or showing the editor is reported here instead of
                // escaping the click handler.
                MessageBox.Show($"Error opening nested flow editor: {ex.Message}", "Error", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
