/*
 * Main workspace window, bound to a new WorkspaceViewModel for each window.
 */
using SMAP_Developer_Ver2.ViewModels;
using System.Windows;

namespace SMAP_Developer_Ver2.Views
{
	public partial class Workspace : Window
	{
		public Workspace()
		{
			InitializeComponent();
			DataContext = new WorkspaceViewModel();
		}
	}
}
