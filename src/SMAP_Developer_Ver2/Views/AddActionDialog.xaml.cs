/*
 * Modal picker that lists the given action names. Add exposes the choice through
 * SelectedActionType and sets DialogResult true. The close button shuts the dialog without setting
 * a result.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.Views
{
	public partial class AddActionDialog : Window
	{
		public string SelectedActionType { get; private set; }

		public AddActionDialog(List<string> availableActions)
		{
			InitializeComponent();
			ActionTypeComboBox.ItemsSource = availableActions;
		}

		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			SelectedActionType = ActionTypeComboBox.SelectedItem as string;
			// With no selection, or a non-string item, the cast gives null, so the dialog stays
			// open and warns.
			if (!string.IsNullOrEmpty(SelectedActionType))
			{
				DialogResult = true; // Set dialog result to true to indicate success
				Close();
			}
			else
			{
				MessageBox.Show("Please select an action type.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
