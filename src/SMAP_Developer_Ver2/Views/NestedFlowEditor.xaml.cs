/*
 * Editor window for the actions under a parent action, optionally for a named case. It binds a
 * NestedFlowEditorViewModel and wires drag reordering of ActionList to that view model.
 */
using Core.Workflow;
using Core.Workflow.JsonDefinition;
using SMAP_Developer_Ver2.Helpers;
using SMAP_Developer_Ver2.ViewModels;
using System.Windows;

namespace SMAP_Developer_Ver2.Views
{
	public partial class NestedFlowEditor : Window
	{
		private readonly NestedFlowEditorViewModel _viewModel;

		public NestedFlowEditor(BaseAction parentAction, string? caseName, WorkflowModel workflowModel)
		{
			InitializeComponent();
			_viewModel = new NestedFlowEditorViewModel(parentAction, caseName, workflowModel);
			DataContext = _viewModel;
			new ActionListDrag(ActionList, _viewModel.MoveItemInList);
		}
	}
}
