/*
 * Lets a list's items be reordered by dragging. A press records where the mouse went down, a move
 * past the system drag distance starts a drag that carries the item's BaseAction, and a drop hands
 * the dragged and target actions to the move callback. The handlers share only the recorded start
 * point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Core.Workflow.JsonDefinition;

namespace SMAP_Developer_Ver2.Helpers
{
	// Reorders the actions of a list by drag and drop, handing each drop to the editor's MoveItemInList.
	public class ActionListDrag
	{
		private readonly Action<BaseAction, BaseAction> _move;
		private Point _dragStart;

		public ActionListDrag(ListBox list, Action<BaseAction, BaseAction> move)
		{
			_move = move;
			list.AllowDrop = true;
			// The tunnelling Preview event fires before the list items handle the press. Both
			// positions are taken against the same reference, so their difference is the real
			// distance moved.
			list.PreviewMouseLeftButtonDown += (s, e) => _dragStart = e.GetPosition(null);
			list.MouseMove += List_MouseMove;
			list.Drop += List_Drop;
		}

		private void List_MouseMove(object sender, MouseEventArgs e)
		{
			Vector moved = _dragStart - e.GetPosition(null);
			// A smaller move on both axes counts as a click and starts no drag. The press must
			// also have landed on an element bound to a BaseAction.
			if (e.LeftButton == MouseButtonState.Pressed
				&& (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
				&& (e.OriginalSource as FrameworkElement)?.DataContext is BaseAction action)
			{
				// The call returns only after the drop ends or is cancelled.
				DragDrop.DoDragDrop((DependencyObject)sender, new DataObject(typeof(BaseAction), action), DragDropEffects.Move);
			}
		}

		private void List_Drop(object sender, DragEventArgs e)
		{
			// A drop on empty space, or on an element not bound to a BaseAction, changes nothing.
			if (e.Data.GetData(typeof(BaseAction)) is BaseAction dragged && (e.OriginalSource as FrameworkElement)?.DataContext is BaseAction target)
			{
				_move(dragged, target);
			}
		}
	}
}
