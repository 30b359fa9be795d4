/*
 * Creates a new, empty workflow file from a typed name, then refreshes the home project list.
 */
using Core.Workflow;
using SMAP_Developer_Ver2.ViewModels;
using System.IO;
using System.Windows;

namespace SMAP_Developer_Ver2.Views
{
	public partial class InputWorkFlowName : Window
	{
		private readonly HomeWorkspaceViewModel _viewModel;

		public InputWorkFlowName(HomeWorkspaceViewModel viewModel)
		{
			InitializeComponent();
			_viewModel = viewModel;
		}

		private void CreateButton_Click(object sender, RoutedEventArgs e)
		{
			string name = NameTextBox.Text.Trim();
			if (string.IsNullOrEmpty(name))
			{
				new Dialog("Please enter a workflow name.").ShowDialog();
				return;
			}
			// The platform's invalid file-name characters are rejected, because the name becomes
			// part of the file name.
			if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				new Dialog("A workflow name cannot contain \\ / : * ? \" < > |").ShowDialog();
				return;
			}

			// A relative path, resolved against the process's current directory.
			string directory = Path.Combine("Bundles", "Projects");
			string filePath = Path.Combine(directory, name + ".smap");
			// Only an explicit Yes continues. No, or closing the dialog, makes ShowDialog return
			// something other than true, and nothing is written.
			if (File.Exists(filePath) && new Dialog($"A workflow named '{name}' already exists. Overwrite?",
				new[] { new ButtonConfig("Yes", _ => true), new ButtonConfig("No", _ => false) }).ShowDialog() != true) return;
			Directory.CreateDirectory(directory);
			File.WriteAllText(filePath, new WorkflowModel { Name = name }.ToJson());
			// Reloading here lets the new file appear in the list before this window closes.
			_viewModel.LoadProjectFiles();
			Close();
		}
	}
}
