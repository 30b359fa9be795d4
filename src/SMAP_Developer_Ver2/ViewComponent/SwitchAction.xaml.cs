/*
 * Code-behind for a WPF control that edits a Switch workflow action bound as its DataContext. When
 * the DataContext changes, the Switch is loaded from its payload. The control then decides whether
 * Case is a literal case key or a "$"-prefixed global variable reference, and IsVariable switches
 * between the condition and variable combo boxes. After Loaded, it searches its DataContext, its
 * visual ancestors and then the main window for a non-empty GlobalVariables collection. Selection
 * changes write Case back through UpdateConditionInPayload, and the add, edit and delete buttons
 * change Cases and rebuild the case views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Core.Workflow;
using Core.Workflow.JsonDefinition;
using Core.Workflow.JsonDefinition.BasicActions;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using Core.Workflow.Models;
using Newtonsoft.Json;
using SMAP_Developer_Ver2.Views;

namespace SMAP_Developer_Ver2.ViewComponent;

public partial class SwitchAction : INotifyPropertyChanged
{
    // Dependency properties for data binding
    public static readonly DependencyProperty IsVariableProperty = 
        DependencyProperty.Register("IsVariable", typeof(bool), typeof(SwitchAction), 
            new PropertyMetadata(false, OnIsVariableChanged));
            
    /// <summary>
    /// Holds the items for VariablesComboBox. InitializeGlobalVariables fills it only while it is
    /// null or empty, so a non-empty collection assigned from outside is kept.
    /// </summary>
    public static readonly DependencyProperty GlobalVariablesProperty = 
        DependencyProperty.Register("GlobalVariables", typeof(ObservableCollection<GlobalVariables>), 
            typeof(SwitchAction), new PropertyMetadata(null));

    /// <summary>
    /// The Switch from the current DataContext. Every handler does nothing while it is null.
    /// </summary>
    private Switch _switchAction;
    /// <summary>
    /// Set to true once Loaded has fired. Nothing shown here reads it.
    /// </summary>
    private bool _isInitialized = false;

    public SwitchAction()
    {
        InitializeComponent();
        // Loading the Switch waits for a DataContext, while the variable lookup waits for Loaded,
        // because the visual ancestors it searches are only reachable once the control is in a
        // tree.
        DataContextChanged += SwitchAction_DataContextChanged;
        
        // Subscribe to selection changed event
        ConditionComboBox.SelectionChanged += ConditionComboBox_SelectionChanged;

        // Add loaded event handler to handle initialization after control is fully loaded
        Loaded += (s, e) => {
            _isInitialized = true;
            InitializeGlobalVariables();
        };
    }
    
    public bool IsVariable
    {
        get { return (bool)GetValue(IsVariableProperty); }
        set { SetValue(IsVariableProperty, value); }
    }
    
    public ObservableCollection<GlobalVariables> GlobalVariables
    {
        get { return (ObservableCollection<GlobalVariables>)GetValue(GlobalVariablesProperty); }
        set { SetValue(GlobalVariablesProperty, value); }
    }
    
    /// <summary>
    /// Runs only when IsVariable really changes value, including the assignments in
    /// SwitchAction_DataContextChanged. It swaps which combo box is visible and raises
    /// PropertyChanged for INotifyPropertyChanged listeners.
    /// </summary>
    private static void OnIsVariableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        SwitchAction control = (SwitchAction)d;
        control.UpdateVisibility();
        control.OnPropertyChanged(nameof(IsVariable));
    }
    
    private void UpdateVisibility()
    {
        // Guards against the named elements not existing yet.
        if (ConditionComboBox != null && VariablesComboBox != null)
        {
            ConditionComboBox.Visibility = IsVariable ? Visibility.Collapsed : Visibility.Visible;
            VariablesComboBox.Visibility = IsVariable ? Visibility.Visible : Visibility.Collapsed;
        }
    }
    
    private void ConditionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // In variable mode the condition combo box is hidden, so its selection must not replace
        // the "$" reference held in Case.
        if (_switchAction != null && ConditionComboBox.SelectedItem != null && !IsVariable)
        {
            _switchAction.Case = ConditionComboBox.SelectedItem.ToString();
            _switchAction.UpdateConditionInPayload();
        }
    }
    
    private void VariableComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_switchAction != null && VariablesComboBox.SelectedItem is GlobalVariables selectedVariable && IsVariable)
        {
            // Case is stored as "$" followed by the variable key; a variable with Key "count"
            // gives Case "$count". This prefix is what the load paths check when reading Case
            // back.
            string variableCase = "$" + selectedVariable.Key;
            _switchAction.Case = variableCase;
            _switchAction.UpdateConditionInPayload();
        }
    }

    /// <summary>
    /// Only a Switch DataContext is handled; any other value leaves the previous _switchAction in
    /// place.
    /// </summary>
    private void SwitchAction_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is Switch switchAction)
        {
            _switchAction = switchAction;

            // Load the data from the backing store into UI elements
            _switchAction.LoadFromPayload();
            
            // Check if the case is a variable reference
            if (!string.IsNullOrEmpty(_switchAction.Case) && _switchAction.Case.StartsWith("$"))
            {
                // The change callback already updates visibility when the value flips; this
                // explicit call also covers IsVariable already being true.
                IsVariable = true;
                UpdateVisibility();
                
                // If GlobalVariables is already populated, select the correct variable
                if (GlobalVariables != null && GlobalVariables.Count > 0)
                {
                    // This branch only runs when GlobalVariables was set before the DataContext.
                    // Otherwise InitializeGlobalVariables makes the selection after Loaded.
                    string varName = _switchAction.Case.Substring(1); // Remove the "$" prefix
                    // Matching is an exact, case-sensitive comparison on Key. If no variable
                    // matches, the selection is left unchanged.
                    foreach (var variable in GlobalVariables)
                    {
                        if (variable.Key == varName)
                        {
                            VariablesComboBox.SelectedItem = variable;
                            break;
                        }
                    }
                }
            }
            else
            {
                // A null, empty or literal Case switches back to the condition combo box.
                IsVariable = false;
            }

            // Update the UI
            UpdateCasesListView();
        }
    }
    
    /// <summary>
    /// Try to initialize GlobalVariables from all possible sources
    /// </summary>
    private void InitializeGlobalVariables()
    {
        // Only search if not already populated
        if (GlobalVariables == null || GlobalVariables.Count == 0)
        {
            // Sources are tried in order: the control's own DataContext, each visual ancestor's
            // DataContext, then the main window's DataContext. The first non-empty collection
            // found is used, and later sources are not consulted.
            try
            {
                // First approach: Try to get from DataContext
                if (DataContext != null)
                {
                    // FindGlobalVariablesInObject returns only non-empty collections, so an empty
                    // one here falls through to the tree walk.
                    var foundGlobalVariables = FindGlobalVariablesInObject(DataContext);
                    if (foundGlobalVariables != null)
                    {
                        GlobalVariables = foundGlobalVariables;
                        return;
                    }
                }
                
                // Second approach: Walk up visual tree looking for DataContext
                DependencyObject parent = this;
                // Climbs one parent per pass until GetParent returns null at the root. Ancestors
                // that merely inherit the same DataContext get checked again.
                while (parent != null && (GlobalVariables == null || GlobalVariables.Count == 0))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                    if (parent == null) break;

                    // For an ancestor with a DataContext, a direct GlobalVariables property is
                    // tried first, then a WorkflowModel reachable from that context.
                    if (parent is FrameworkElement element && element.DataContext != null)
                    {
                        var context = element.DataContext;
                        var foundGlobalVariables = FindGlobalVariablesInObject(context);
                        if (foundGlobalVariables != null)
                        {
                            GlobalVariables = foundGlobalVariables;
                            break;
                        }

                        // Try to find WorkflowModel
                        var workflowModel = FindWorkflowModelInObject(context);
                        // The workflow's collection is taken only if it is non-empty, which
                        // matches the rule in FindGlobalVariablesInObject.
                        if (workflowModel != null && workflowModel.GlobalVariables != null && workflowModel.GlobalVariables.Count > 0)
                        {
                            GlobalVariables = workflowModel.GlobalVariables;
                            break;
                        }
                    }
                    else if (parent is Window window && window.DataContext != null)
                    {
                        var context = window.DataContext;
                        var foundGlobalVariables = FindGlobalVariablesInObject(context);
                        if (foundGlobalVariables != null)
                        {
                            GlobalVariables = foundGlobalVariables;
                            break;
                        }
                        
                        // Try to find WorkflowModel
                        var workflowModel = FindWorkflowModelInObject(context);
                        if (workflowModel != null && workflowModel.GlobalVariables != null && workflowModel.GlobalVariables.Count > 0)
                        {
                            GlobalVariables = workflowModel.GlobalVariables;
                            break;
                        }
                    }
                }
                
                // Third approach: Look for main workflow model in application
                if (GlobalVariables == null || GlobalVariables.Count == 0)
                {
                    // Each link is null-checked because the application, its main window or the
                    // window's DataContext may be absent.
                    if (Application.Current != null && Application.Current.MainWindow != null && 
                        Application.Current.MainWindow.DataContext != null)
                    {
                        var mainWindowContext = Application.Current.MainWindow.DataContext;
                        var foundGlobalVariables = FindGlobalVariablesInObject(mainWindowContext);
                        if (foundGlobalVariables != null)
                        {
                            GlobalVariables = foundGlobalVariables;
                        }
                        else
                        {
                            var workflowModel = FindWorkflowModelInObject(mainWindowContext);
                            if (workflowModel != null && workflowModel.GlobalVariables != null && workflowModel.GlobalVariables.Count > 0)
                            {
                                GlobalVariables = workflowModel.GlobalVariables;
                            }
                        }
                    }
                }
                
                // If we found globals and the action has a variable reference, select the right one
                if (GlobalVariables != null && GlobalVariables.Count > 0 && IsVariable && 
                    _switchAction != null && !string.IsNullOrEmpty(_switchAction.Case) && 
                    _switchAction.Case.StartsWith("$"))
                {
                    // Repeats the selection from SwitchAction_DataContextChanged for the case
                    // where the variables only became available now, after the DataContext was
                    // set.
                    string varName = _switchAction.Case.Substring(1);
                    foreach (var variable in GlobalVariables)
                    {
                        if (variable.Key == varName)
                        {
                            VariablesComboBox.SelectedItem = variable;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignore errors during initialization
            }
        }
    }
    
    /// <summary>
    /// Reads a public property named GlobalVariables by reflection from any object. Returns null
    /// for a missing property, a value of another type, an empty collection or an exception thrown
    /// while reading, and otherwise returns the collection.
    /// </summary>
    private ObservableCollection<GlobalVariables> FindGlobalVariablesInObject(object obj)
    {
        if (obj == null) return null;
        
        try
        {
            // Look for GlobalVariables property
            var prop = obj.GetType().GetProperty("GlobalVariables");
            if (prop != null)
            {
                var value = prop.GetValue(obj) as ObservableCollection<GlobalVariables>;
                if (value != null && value.Count > 0)
                {
                    return value;
                }
            }
            
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }
    
    /// <summary>
    /// Returns obj itself if it is a WorkflowModel. Otherwise it returns the first non-null
    /// WorkflowModel among CurrentWorkflow, ParentWorkflow, NestedWorkflow and Workflow, checked in
    /// that order, or null if none match or reflection throws.
    /// </summary>
    private WorkflowModel FindWorkflowModelInObject(object obj)
    {
        if (obj == null) return null;
        
        try
        {
            // Check if the object itself is a WorkflowModel
            if (obj is WorkflowModel wm)
            {
                return wm;
            }
            
            // Look for WorkflowModel in properties
            string[] workflowPropertyNames = { "CurrentWorkflow", "ParentWorkflow", "NestedWorkflow", "Workflow" };
            
            foreach (string propName in workflowPropertyNames)
            {
                var prop = obj.GetType().GetProperty(propName);
                if (prop != null)
                {
                    var value = prop.GetValue(obj) as WorkflowModel;
                    if (value != null)
                    {
                        return value;
                    }
                }
            }
            
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Rebuilds both case views from Cases.Keys. Nulling ItemsSource before assigning it makes the
    /// list view re-read the keys even when the same key collection object is assigned again.
    /// </summary>
    private void UpdateCasesListView()
    {
        // Clear both controls
        CasesListView.ItemsSource = null;
        // Clearing raises SelectionChanged with no selected item, which
        // ConditionComboBox_SelectionChanged ignores.
        ConditionComboBox.Items.Clear();
        
        if (_switchAction != null && _switchAction.Cases != null)
        {
            // Update ListView for edit/delete buttons (naming "cases:")
            CasesListView.ItemsSource = _switchAction.Cases.Keys;
            
            // Update ComboBox for conditions
            foreach (var key in _switchAction.Cases.Keys)
            {
                ConditionComboBox.Items.Add(key);
            }
            
            // Set the current selection if applicable
            if (!IsVariable && !string.IsNullOrEmpty(_switchAction.Case) && 
                _switchAction.Cases.ContainsKey(_switchAction.Case))
            {
                // Selecting here raises SelectionChanged, which writes the same Case back and
                // calls UpdateConditionInPayload.
                ConditionComboBox.SelectedItem = _switchAction.Case;
            }
        }
    }

    /// <summary>
    /// Prompts for a name and adds a case with an empty WorkflowModel. A cancelled dialog or an
    /// empty name does nothing, and an existing key is rejected with a warning, so keys stay
    /// unique.
    /// </summary>
    private void AddCaseButton_Click(object sender, RoutedEventArgs e)
    {
        if (_switchAction != null)
        {
            var dialog = new InputCaseNameDialog("Enter Case Name");
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                string caseName = dialog.ResponseText;

                if (!string.IsNullOrEmpty(caseName))
                {
                    // Check for duplicate key
                    if (_switchAction.Cases != null && _switchAction.Cases.ContainsKey(caseName))
                    {
                        MessageBox.Show($"Case '{caseName}' already exists.", "Duplicate Case", 
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // Add the case with the specified name
                    _switchAction.AddCase(caseName, new WorkflowModel());
                    // Rebuilds the views so the new key appears in both the list view and the
                    // combo box.
                    UpdateCasesListView();
                }
            }
        }
    }

   /// <summary>
   /// Each row's button carries its case key in Tag. The nested editor is shown modally, and the
   /// cases are written back to the payload only after it closes.
   /// </summary>
   private void EditCaseButton_Click(object sender, RoutedEventArgs e)
    {
        if (_switchAction != null)
        {
            if (sender is not Button button)
            {
                return;
            }
            
            string caseKey = button.Tag as string;
            
            // If we couldn't get the key from the button, report it
            if (string.IsNullOrEmpty(caseKey))
            {
                MessageBox.Show("Could not determine which case to edit.");
                return;
            }

            NestedFlowEditor editor = new NestedFlowEditor(_switchAction, caseKey, _switchAction.WorkflowModel);
            editor.ShowDialog();
            _switchAction.UpdateCasesInPayload();
        }
    }

    /// <summary>
    /// Removes the case named by the button's Tag only when the confirmation dialog returns true.
    /// </summary>
    private void DeleteCaseButton_Click(object sender, RoutedEventArgs e)
    {
        if (_switchAction != null)
        {
            if (sender is not Button button) return;
            var key = button.Tag as string;

            // Confirm deletion before removal
            var confirmationDialog = new Dialog($"Are you sure you want to delete '{key}'?", new[]
            {
                new ButtonConfig("Yes", _ => true, null),
                new ButtonConfig("No", _ => false, null)
            });
            bool? result = confirmationDialog.ShowDialog();

            if (result == true)
            {
                // Cases is changed first, then the payload is updated from it, then both views are
                // rebuilt from the new keys.
                _switchAction.Cases.Remove(key);
                _switchAction.UpdateCasesInPayload();
                UpdateCasesListView();
            }
        }
    }
    // INotifyPropertyChanged implementation
    public event PropertyChangedEventHandler PropertyChanged;
    
    /// <summary>
    /// Called from OnIsVariableChanged. CallerMemberName supplies the caller's name when no name is
    /// passed.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
