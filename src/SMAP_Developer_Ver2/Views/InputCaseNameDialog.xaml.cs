/*
 * Prompt dialog. After OK sets DialogResult to true, the caller reads ResponseText, which is
 * trimmed.
 */
using System.Windows;

namespace SMAP_Developer_Ver2.Views
{
	public partial class InputCaseNameDialog : Window
	{
		public InputCaseNameDialog(string prompt)
		{
			InitializeComponent();
			PromptText.Text = prompt;
		}

		public string ResponseText => ResponseTextBox.Text.Trim();

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
