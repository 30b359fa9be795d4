/*
 * Message window whose buttons come from ButtonConfig entries. The single-argument constructor
 * gives one OK button that returns true.
 */
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.Views
{
	public partial class Dialog : Window
	{
		public Dialog(string message) : this(message, new[] { new ButtonConfig("OK", _ => true) })
		{
		}

		public Dialog(string message, ButtonConfig[] buttons)
		{
			InitializeComponent();
			MessageText.Text = message;
			foreach (var config in buttons)
			{
				var button = new Button { Content = config.Text, MinWidth = 60, Margin = new Thickness(5, 0, 0, 0) };
				// Setting DialogResult closes a window opened with ShowDialog, and ShowDialog
				// returns this value.
				button.Click += (s, e) => DialogResult = config.Result(config.Parameter);
				ButtonsPanel.Children.Add(button);
			}
		}
	}
}
