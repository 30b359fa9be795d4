/*
 * Exit confirmation: Yes shuts down the whole application, and No closes only this dialog.
 */
using System.Windows;

namespace SMAP_Developer_Ver2.Views
{
	public partial class ExitDialog : Window
	{
		public ExitDialog()
		{
			InitializeComponent();
		}

		private void YesButton_Click(object sender, RoutedEventArgs e)
		{
			Application.Current.Shutdown();
		}

		private void NoButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
