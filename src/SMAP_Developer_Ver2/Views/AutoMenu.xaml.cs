/*
 * Window that hosts an AutoMenuViewModel built from a file path, and rejects paths with invalid
 * characters before that view model exists. When the view model raises BackRequested, the window
 * opens a new Workspace and closes itself. Closing by any route stops every listed device, empties
 * the list, detaches the back handler and calls Cleanup.
 */
using Core.Models;
using Core.Utils;
using Core.Workflow;
using Microsoft.Win32;
using Newtonsoft.Json;
using SMAP_Developer_Ver2.ViewComponent;
using SMAP_Developer_Ver2.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Clipboard = System.Windows.Clipboard;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;


namespace SMAP_Developer_Ver2.Views
{
	public partial class AutoMenu : Window
	{
		private AutoMenuViewModel _viewModel;

		public AutoMenu(string filePath)
		{

			InitializeComponent();

			// Validate that the file path does not contain invalid characters.
			ValidateFilePath(filePath);

			// Create the ViewModel; note that AutoMenuViewModel now parses the file path.
			_viewModel = new AutoMenuViewModel(filePath);
			DataContext = _viewModel;

			_viewModel.BackRequested += ViewModel_BackRequested;
			this.Closed += AutoMenu_Closed;
		}

		private void AutoMenu_Closed(object sender, EventArgs e)
		{
			if (_viewModel is not null)
			{
				if (_viewModel.ListDevices is not null)
				{
					// End each running background thread by stopping its device.
					foreach (var device in _viewModel.ListDevices)
					{
						_viewModel.StopDevice(device);
					}
					_viewModel.ListDevices.Clear();
				}
				// Unsubscribing drops the view model's reference to this closed window through its
				// handler.
				_viewModel.BackRequested -= ViewModel_BackRequested;
				_viewModel.Cleanup();

			}
		}

		private void ViewModel_BackRequested(object sender, EventArgs e)
		{
			Workspace workspace = new Workspace();
			workspace.Show();
			this.Close();
		}

		private void ValidateFilePath(string filePath)
		{
			// Throwing from the constructor means no window is shown; e.g. a path containing '|'
			// fails.
			if (filePath.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
			{
				throw new ArgumentException("File path contains invalid characters.");
			}
		}
	}
}
