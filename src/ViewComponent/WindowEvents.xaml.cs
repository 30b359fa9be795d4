using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SMAP_Developer_Ver2.Views
{
	/// <summary>
	/// Interaction logic for WindowEvents.xaml
	/// </summary>
	public partial class WindowEvents : UserControl
	{
		public WindowEvents()
		{
			InitializeComponent();
		}

		// Handle the Minimize button click
		private void MinimizeButton_Click(object sender, RoutedEventArgs e)
		{
			var parentWindow = Window.GetWindow(this);
			if (parentWindow != null)
			{
				parentWindow.WindowState = WindowState.Minimized;
			}
		}

		// Handle the Maximize button click
		private void MaximizeButton_Click(object sender, RoutedEventArgs e)
		{
			var parentWindow = Window.GetWindow(this);
			if (parentWindow != null)
			{
				parentWindow.WindowState = parentWindow.WindowState == WindowState.Maximized
					? WindowState.Normal
					: WindowState.Maximized;
			}
		}

		// Handle the Close button click
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			var parentWindow = Window.GetWindow(this);
			if (parentWindow != null)
			{
				parentWindow.Close();
			}
		}

		// Enable dragging the window
		private void Border_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				var parentWindow = Window.GetWindow(this);
				if (parentWindow != null)
				{
					parentWindow.DragMove(); // Drag the window
				}
			}
		}
	}
}
