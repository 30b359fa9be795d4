/*
 * Editor window for a workflow. It binds a FlowEditorViewModel built from the model and file path,
 * wires drag reordering of ActionList, and on BackRequested opens a new Workspace and closes
 * itself.
 */
using Core.Workflow;
using Core.Workflow.JsonDefinition;
using SMAP_Developer_Ver2.Helpers;
using SMAP_Developer_Ver2.ViewModels;
using System;
using System.Windows;

namespace SMAP_Developer_Ver2.Views
{
	public partial class FlowEditorView : Window
	{
		private readonly FlowEditorViewModel _viewModel;

		public FlowEditorView(WorkflowModel workflowModel, string filePath)
		{
			InitializeComponent();
			_viewModel = new FlowEditorViewModel(workflowModel, filePath);
			_viewModel.BackRequested += ViewModel_BackRequested;
			DataContext = _viewModel;
			// The helper needs no field. The list's event handlers hold a reference to it, which
			// keeps it alive.
			new ActionListDrag(ActionList, _viewModel.MoveItemInList);
		}

		private void ViewModel_BackRequested(object? sender, EventArgs e)
		{
			new Workspace().Show();
			Close();
		}
	}
}
