using Core;
using Core.Workflow;
using Core.Workflow.JsonDefinition;
using Core.Workflow.JsonDefinition.BasicActions;
using Core.Workflow.JsonDefinition.SubActions;
using Core.Workflow.Models;
using Newtonsoft.Json.Linq;
using SMAP_Developer_Ver2.Helpers;
using SMAP_Developer_Ver2.ViewComponent;
using SMAP_Developer_Ver2.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SMAP_Developer_Ver2.ViewModels
{
	/// <summary>
	/// Edits the child workflow of a Loop, or of one named case of an If or Switch. ChildListAction
	/// mirrors NestedWorkflow.WorkFlow for the UI, and the workflow's list is the source of truth.
	/// </summary>
	public class NestedFlowEditorViewModel : INotifyPropertyChanged
	{
		private BaseAction? _parentAction;
		private string? _selectedCase;
		private WorkflowModel? _workflowModel;
		private ObservableCollection<BaseAction>? _childListAction;
		private BaseAction? _selectedAction;
		private UserControl? _viewComponent;
		private string? _workflowName;
		private ObservableCollection<GlobalVariables> _globalVariables;


		public BaseAction? ParentAction
		{
			get => _parentAction;
			set
			{
				if (Equals(value, _parentAction)) return;
				_parentAction = value;
				OnPropertyChanged();
			}
		}

		public string? SelectedCase
		{
			get => _selectedCase;
			set
			{
				if (Equals(value, _selectedCase)) return;
				_selectedCase = value;
				OnPropertyChanged();
			}
		}

		public WorkflowModel? NestedWorkflow
		{
			get => _workflowModel;
			set
			{
				if (Equals(value, _workflowModel)) return;
				_workflowModel = value;
				OnPropertyChanged();

				if (_workflowModel != null)
				{
					WorkflowName = _workflowModel.Name;
				}
			}
		}

		public string? WorkflowName
		{
			get => _workflowName;
			set
			{
				if (value == _workflowName) return;
				_workflowName = value;

				// Update NestedWorkflow’s name when the TextBox changes
				if (NestedWorkflow != null)
				{
					// This writes back into the shared workflow object, so renaming here renames
					// the parent's stored workflow too.
					NestedWorkflow.Name = value;
				}

				OnPropertyChanged();
			}
		}

		public ObservableCollection<BaseAction>? ChildListAction
		{
			get => _childListAction;
			set
			{
				_childListAction = value;
				OnPropertyChanged();
			}
		}

		public BaseAction? SelectedAction
		{
			get => _selectedAction;
			set
			{
				// Reselecting the same instance does not rebuild the view, because the check
				// compares references.
				if (_selectedAction == value) return;
				_selectedAction = value;
				OnPropertyChanged();
				UpdateViewComponent();
			}
		}

		public UserControl? ViewComponent
		{
			get => _viewComponent;
			set
			{
				_viewComponent = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<GlobalVariables> GlobalVariables
		{
			get => _globalVariables;
			set
			{
				if (_globalVariables != value)
				{
					_globalVariables = value;
					OnPropertyChanged(); // Notify UI when global variables are updated
				}
			}
		}

		public ICommand AddActionCommand { get; set; }
		public ICommand BackCommand { get; set; }
		public ICommand RemoveActionCommand { get; set; }

		public NestedFlowEditorViewModel(BaseAction parentAction, string selectedCase = null, WorkflowModel parentWorkflow = null)
		{
			ParentAction = parentAction;
			SelectedCase = selectedCase;

			// Initialize workflow based on parent action type
			if (parentAction is Loop loop)
			{
				if (loop.NestedWorkflow == null) loop.NestedWorkflow = new WorkflowModel();
				NestedWorkflow = loop.NestedWorkflow; // Ensure NestedWorkflow is properly set
			}
			else if (parentAction is If ifAction && !string.IsNullOrEmpty(selectedCase))
			{
				// Opening a case that does not exist yet adds an empty workflow to the parent
				// right away, before any save.
				if (!ifAction.Cases.ContainsKey(selectedCase)) ifAction.AddCase(selectedCase, new WorkflowModel());
				NestedWorkflow = ifAction.Cases[selectedCase];
			}
			else if (parentAction is Switch switchAction && !string.IsNullOrEmpty(selectedCase))
			{
				if (!switchAction.Cases.ContainsKey(selectedCase)) switchAction.AddCase(selectedCase, new WorkflowModel());
				NestedWorkflow = switchAction.Cases[selectedCase];
			}
			else
			{
				throw new ArgumentException("Parent action must be Loop or If with a valid selected case.");
			}

			// Properly initialize `GlobalVariables`
			if (parentWorkflow != null && NestedWorkflow.GlobalVariables.Count == 0)
			{
				NestedWorkflow.ParseWorkflow(NestedWorkflow.ToJson(), true, parentWorkflow);
			}
			// Properly initialize `GlobalVariables` from parent or sub-workflow
			if (parentWorkflow != null && parentWorkflow.GlobalVariables != null && parentWorkflow.GlobalVariables.Count > 0)
			{
				// This shares the parent's collection instance rather than copying it, so variable
				// edits made here show up in the parent workflow.
				GlobalVariables = parentWorkflow.GlobalVariables; // Pass down from parent
			}
			else
			{
				GlobalVariables = NestedWorkflow.GlobalVariables;

				// If still empty, copy from parent workflow
				if (GlobalVariables.Count == 0 && parentWorkflow?.GlobalVariables != null && parentWorkflow.GlobalVariables.Count > 0)
				{
					foreach (var variable in parentWorkflow.GlobalVariables)
					{
						NestedWorkflow.GlobalVariables.Add(variable);
					}
				}
			}

			// Set the workflow name
			WorkflowName = NestedWorkflow.Name;

			// Initialize the ChildListAction collection
			_childListAction = new ObservableCollection<BaseAction>();

			// Synchronize ChildListAction with the workflow
			SyncListActionWithWorkflow();

			// Initialize commands
			InitializeCommands();
		}


		// Initialize commands
		private void InitializeCommands()
		{
			BackCommand = new RelayCommand(ExecuteBackCommand);
			AddActionCommand = new RelayCommand(ExecuteAddAction);
			RemoveActionCommand = new RelayCommand<BaseAction>(ExecuteRemoveAction);
		}

		// Execute Back Command
		private void ExecuteBackCommand()
		{
			try
			{
				SaveNestedWorkflow();

				// Close the current NestedFlowEditor window
				var currentWindow = Application.Current.Windows[Application.Current.Windows.Count - 1];
				currentWindow?.Close();
			}
			catch (Exception)
			{
			}
		}

		// Execute Save Command
		private void ExecuteSaveCommand()
		{
			try
			{
				SaveNestedWorkflow();
			}
			catch (Exception)
			{
			}
		}

		// Execute Add Action Command
		private void ExecuteAddAction()
		{
			// Open the AddActionDialog to select an action type
			var dialog = new AddActionDialog(GetAvailableActions());
			if (dialog.ShowDialog() == true)
			{
				var selectedActionType = dialog.SelectedActionType;
				if (string.IsNullOrEmpty(selectedActionType)) return;

				// Generate the next available action name
				string actionName = GenerateNextActionName(selectedActionType);

				// Create the new action using the factory method
				var newAction = WorkflowModel.CreateAction(
					Guid.NewGuid(),
					actionName,
					selectedActionType,
					new JObject(),
					NestedWorkflow
				);

				// Add the action to the collection and workflow
				ChildListAction.Add(newAction);
				NestedWorkflow.AddAction(newAction);

				// Automatically show the ViewComponent for the new action
				SelectedAction = newAction;

				// Update the ViewComponent after adding the action
				UpdateViewComponent();
			}
		}

		// Execute Remove Action Command
		private void ExecuteRemoveAction(BaseAction action)
		{
			if (action == null) return;

			// Remove the action from the collection and workflow
			ChildListAction.Remove(action);
			NestedWorkflow.WorkFlow.Remove(action);


			// Clear the ViewComponent if the removed action was selected
			if (action == SelectedAction)
			{
				// The setter already clears the view through UpdateViewComponent.
				SelectedAction = null;
				ViewComponent = null;
			}
		}

		// Save the nested workflow back into the parent action
		public void SaveNestedWorkflow()
		{
			// This rebuilds ChildListAction from WorkFlow before the workflow is written back into
			// the parent and its payload is refreshed.
			SyncListActionWithWorkflow();
			if (ParentAction is Loop loop)
			{
				loop.NestedWorkflow = NestedWorkflow; // Update the parent's NestedWorkflow
				loop.UpdateWorkflowInPayload();
			}
			else if (ParentAction is If ifAction && !string.IsNullOrEmpty(SelectedCase))
			{
				ifAction.Cases[SelectedCase] = NestedWorkflow; // Save the updated workflow for the selected case
				ifAction.UpdateCasesInPayload(); // Update the payload
			}
			else if (ParentAction is Switch switchAction && !string.IsNullOrEmpty(SelectedCase))
			{
				switchAction.Cases[SelectedCase] = NestedWorkflow; // Save the updated workflow for the selected case
				switchAction.UpdateCasesInPayload(); // Update the payload
			}
		}
		public void MoveItemInList(BaseAction draggedItem, BaseAction targetItem)
		{
			if (draggedItem == null || targetItem == null || draggedItem.Equals(targetItem))
				return;

			// Get the indexes of the dragged and target items
			int draggedIndex = ChildListAction.IndexOf(draggedItem);
			int targetIndex = ChildListAction.IndexOf(targetItem);

			if (draggedIndex < 0 || targetIndex < 0)
				return;

			try
			{
				// Update the workflow model first
				if (NestedWorkflow?.WorkFlow != null)
				{
					// Both lists are moved with the same indexes taken from ChildListAction, so
					// they must hold the same actions in the same order. Move removes and then
					// reinserts, so in [A,B,C] moving index 0 to 2 gives [B,C,A].
					NestedWorkflow.WorkFlow.Move(draggedIndex, targetIndex);
				}

				// Update the view collection
				ChildListAction.Move(draggedIndex, targetIndex);
			}
			catch (Exception ex)
			{
				// Log the error
				System.Console.WriteLine($"Error moving item: {ex.Message}");
			}
		}

		// Synchronize ChildListAction with the workflow
		private void SyncListActionWithWorkflow()
		{
			ChildListAction.Clear();
			if (NestedWorkflow != null && NestedWorkflow.WorkFlow != null)
			{
				foreach (var action in NestedWorkflow.WorkFlow)
				{
					ChildListAction.Add(action);
				}
			}
			OnPropertyChanged(nameof(ChildListAction));
		}

		// Get available actions dynamically
		public static List<string> GetAvailableActions()
		{
			// Load the assembly containing the action definitions
			var assembly = typeof(BaseAction).Assembly;
			Console.WriteLine("Assembly: " + assembly.FullName);
			string[] namespaces = new[]
				{
					"Core.Workflow.JsonDefinition.SubActions",
					"Core.Workflow.JsonDefinition.BasicActions"
				};
			// Find all non-abstract types in these namespaces that inherit from BaseAction
			return assembly.GetTypes()
				.Where(t => t.Namespace != null &&
							namespaces.Contains(t.Namespace) &&
							typeof(BaseAction).IsAssignableFrom(t) &&
							!t.IsAbstract)
				.Select(t => t.Name)
				.ToList();
		}

		// Generate the next available action name
		private string GenerateNextActionName(string baseActionName)
		{
			int counter = 1;
			string actionName = $"{baseActionName}{counter}";

			// Only names at this nesting level are checked. The lowest free number wins: with "X2"
			// present the result is "X1", and with "X1" and "X2" it is "X3".
			while (ChildListAction.Any(a => a.ActionName == actionName))
			{
				counter++;
				actionName = $"{baseActionName}{counter}";
			}

			return actionName;
		}

		// Update the ViewComponent based on the selected action type
		public void UpdateViewComponent()
		{
			if (SelectedAction == null)
			{
				ViewComponent = null;
				return;
			}

			// The type is looked up by its full name without an assembly, so the view class must
			// live in this assembly and be named after the action type plus "Action", such as "X"
			// → "XAction". It also needs a public parameterless constructor.
			var viewType = Type.GetType($"SMAP_Developer_Ver2.ViewComponent.{SelectedAction.ActionType}Action");

			if (viewType != null)
			{
				// If the type is not a UserControl, the result is null and no view is shown.
				ViewComponent = Activator.CreateInstance(viewType) as UserControl;
			}
			else
			{
				Console.WriteLine($"View for ActionType '{SelectedAction.ActionType}' not found.");
				ViewComponent = null;
			}

			if (ViewComponent != null)
			{
				ViewComponent.DataContext = SelectedAction;
			}

			OnPropertyChanged(nameof(ViewComponent));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
