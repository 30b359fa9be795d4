/*
 * Closes its host window when its HomeWorkspaceViewModel asks. If that view model is already the
 * DataContext during construction, it subscribes at once. Otherwise it subscribes to whichever
 * HomeWorkspaceViewModel arrives through DataContextChanged.
 */
using SMAP_Developer_Ver2.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.Views
{
	public partial class HomeWorkspace : UserControl
	{
		public HomeWorkspace()
		{
			InitializeComponent();

			if (DataContext is HomeWorkspaceViewModel viewModel)
			{
				viewModel.CloseWindowRequested += ViewModel_CloseWindowRequested;
			}
			else
			{
				DataContextChanged += (s, e) =>
				{
					if (e.NewValue is HomeWorkspaceViewModel vm)
					{
						vm.CloseWindowRequested += ViewModel_CloseWindowRequested;
					}
				};
			}
		}

		private void ViewModel_CloseWindowRequested(object sender, EventArgs e)
		{
			// Use 'this' because we are now inside the UserControl
			Window parentWindow = Window.GetWindow(this);
			// GetWindow gives null when the control sits in no window, and then nothing closes.
			parentWindow?.Close();
		}
	}
}
