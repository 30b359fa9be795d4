/*
 * Keeps the list of project files in the Bundles\Projects folder and lets the user open, edit,
 * delete or import them. Each command runs one private handler on the UI thread. Start and edit
 * open a new window and then raise CloseWindowRequested so the hosting view can close itself. A
 * timer re-checks the cached login's licence on the dispatcher. If the licence is rejected or the
 * check throws, it hides the Workspace window, clears the cached credentials and shows the Login
 * window again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Core.Workflow;
using Core.Workflow.JsonDefinition;
using Core.Workflow.Models;
using Microsoft.Win32;
using SMAP_Developer_Ver2.Helpers;
using Newtonsoft.Json.Linq;
using SMAP_Developer_Ver2.Views;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using Core.Models;
using Core.APIInteract;
using System.Windows.Input;
using System.Windows;
using System.Linq;

namespace SMAP_Developer_Ver2.ViewModels
{
    public class HomeWorkspaceViewModel : ViewModelBase
    {
        /// <summary>
        /// Held in a field so the timer object stays referenced for as long as this view model
        /// lives; an unreferenced System.Threading.Timer can be collected and stop firing.
        /// </summary>
        private readonly Timer _timerCheckDevices;

        public ObservableCollection<Core.Models.FileItem> FileList { get; set; }

        private Core.Models.FileItem _selectedObject;

        public Core.Models.FileItem SelectedObject
        {
            get => _selectedObject;
            set
            {
                _selectedObject = value;
                OnPropertyChanged(nameof(SelectedObject));
            }
        }

        public ICommand DeleteCommand { get; }
        public ICommand OpenCommand { get; }
        public ICommand StartCommand { get; }
        public ICommand EditCommand { get; }
        public ICommand CreateCommand { get; }

        public event EventHandler CloseWindowRequested;

        private LoginWithAPI loginWithAPI;

        /// <summary>
        /// The list is filled from disk before the timer starts, so the first licence check runs
        /// against a populated view model.
        /// </summary>
        public HomeWorkspaceViewModel()
        {
            FileList = new ObservableCollection<Core.Models.FileItem>();
            DeleteCommand = new RelayCommand<Core.Models.FileItem>(DeleteFile);
            EditCommand = new RelayCommand<Core.Models.FileItem>(EditFile);
            OpenCommand = new RelayCommand(OpenFileDialog);
            StartCommand = new RelayCommand<Core.Models.FileItem>(StartFile);
            CreateCommand = new RelayCommand(OpenInputWorkFlowNameWindow);
            loginWithAPI = new LoginWithAPI();
            LoadProjectFiles();
            // A due time of 0 runs the first licence check at once, then every 100000 ms (100
            // seconds) on a thread-pool thread.
            _timerCheckDevices = new Timer(TimerCheckDevicesTick, null, 0, 100000);
        }

        private void OpenInputWorkFlowNameWindow()
        {
            var inputWorkFlowNameWindow = new InputWorkFlowName(this);
            inputWorkFlowNameWindow.ShowDialog();
        }

        /// <summary>
        /// Rebuilds FileList from scratch so it mirrors the folder's current *.smap files; the
        /// folder is created first so GetFiles never fails on a missing directory.
        /// </summary>
        public void LoadProjectFiles()
        {
            // Relative path, so it resolves against the process's current working directory.
            string projectsDirectory = "Bundles\\Projects";

            if (!Directory.Exists(projectsDirectory))
            {
                Directory.CreateDirectory(projectsDirectory);
            }

            FileList.Clear();

            var files = Directory.GetFiles(projectsDirectory, "*.smap");
            foreach (var file in files)
            {
                var fileInfo = new FileInfo(file);
                // "g" gives the culture's short date plus short time, so the displayed format
                // follows the user's locale.
                FileList.Add(new Core.Models.FileItem
                {
                    FileName = fileInfo.Name,
                    DateModified = fileInfo.LastWriteTime.ToString("g"),
                    FilePath = fileInfo.FullName
                });
            }
        }

        private void StartFile(Core.Models.FileItem fileItem)
        {
            if (fileItem == null) return;

            // The window gets only the file path; reading the file is left to AutoMenu.
            var autoMenu = new AutoMenu(fileItem.FilePath);
            autoMenu.Show();

            // Raised after the new window is shown, so the application still has an open window
            // when the subscriber closes this one.
            CloseWindowRequested?.Invoke(this, EventArgs.Empty);

        }

        private void EditFile(Core.Models.FileItem fileItem)
        {
            if (fileItem == null) return;

            string filePath = fileItem.FilePath;

            var workflowModel = new WorkflowModel();
            
            try
            {
                // Reading and parsing happen before any window opens, so a missing or malformed
                // file lands in the catch and the current window stays open.
                string jsonData = File.ReadAllText(filePath);

                workflowModel.ParseWorkflow(jsonData);

                var flowEditorWindow = new FlowEditorView(workflowModel, filePath);
                flowEditorWindow.Show();

                // Only reached when parsing and showing the editor both succeeded.
                CloseWindowRequested?.Invoke(this,EventArgs.Empty);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error opening workflow file: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        private void DeleteFile(Core.Models.FileItem fileItem)
        {
            if (fileItem == null) return;

            var dialog = new Dialog(
                $"Are you sure you want to delete '{fileItem.FileName}'?",
                new[]
                {
                    new ButtonConfig("Yes", _ => true),
                    new ButtonConfig("No", _ => false)
                }
            );

            // Only a result of exactly true deletes; false or null (dialog closed another way)
            // leaves everything untouched.
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                try
                {
                    // A file already gone from disk is not an error; the entry is still dropped
                    // from the list.
                    if (File.Exists(fileItem.FilePath))
                    {
                        File.Delete(fileItem.FilePath);
                    }

                    // Runs only if Delete did not throw, so on failure the list keeps the entry
                    // and an error dialog is shown instead.
                    FileList.Remove(fileItem);
                }
                catch (Exception ex)
                {
                    var resultDialog = new Dialog(
                        $"Error deleting file: {ex.Message}",
                        new[] { new ButtonConfig("OK", _ => true) }
                    );
                    resultDialog.ShowDialog();
                }
            }
        }


        private void OpenFileDialog()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "SMAP Files (*.smap)|*.smap|All Files (*.*)|*.*",
                Multiselect = false
            };

            if (openFileDialog.ShowDialog() == true)
            {
                string sourceFilePath = openFileDialog.FileName;
                string destinationDirectory = "Bundles\\Projects";
                // Only the file name is kept, so importing from any folder lands directly in
                // Bundles\Projects under the same name.
                string fileName = Path.GetFileName(sourceFilePath);
                string destinationFilePath = Path.Combine(destinationDirectory, fileName);

                if (File.Exists(destinationFilePath))
                {
                    var dialog = new Dialog(
                        $"A file named '{fileName}' already exists. Overwrite?",
                        new[]
                        {
                            new ButtonConfig("Yes", _ => true),
                            new ButtonConfig("No", _ => false)
                        }
                    );

                    // Declining the overwrite prompt (or closing it) aborts the import before any
                    // copy.
                    if (dialog.ShowDialog() != true) return;
                }

                try
                {
                    // Overwrite is passed as true because an existing target was already confirmed
                    // above.
                    File.Copy(sourceFilePath, destinationFilePath, true);
                    var fileInfo = new FileInfo(destinationFilePath);
                    FileList.Add(new Core.Models.FileItem
                    {
                        FileName = fileInfo.Name,
                        DateModified = fileInfo.LastWriteTime.ToString("g"),
                        FilePath = fileInfo.FullName
                    });
                    // Reloads the list from disk after the add, so the list ends up matching the
                    // folder's contents.
                    LoadProjectFiles();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error copying file: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so work that touches windows and Application state is
        /// marshalled onto the UI dispatcher.
        /// </summary>
        private void TimerCheckDevicesTick(object state)
        {
            Application.Current.Dispatcher.Invoke(() => { AuthenticateUserAsync(); });
        }

        private async Task AuthenticateUserAsync()
        {
            try
            {
                // Application.Properties returns null for a missing key, so without a cached
                // password this throws and control jumps to the catch, which treats it like an
                // expired licence.
                Application.Current.Properties["CachedPassword"].ToString();

                if(loginWithAPI == null) throw new InvalidOperationException("loginWithAPI is null");

                // The tuple's first item is the success flag, the second the licence type and the
                // fourth the maximum device count.
                var checkLicense = await loginWithAPI.CheckLicence(Application.Current.Properties["CachedPassword"].ToString(), "developer");
                var success = checkLicense.Item1;
                var licenseType = checkLicense.Item2;
                var deviceMax = checkLicense.Item4;

                // Only this success-and-type pair is accepted; the device limit is stored for
                // other code to read, and the check ends.
                if (success && licenseType.Equals("SMAPLV01_VD"))
                {
                    Application.Current.Properties["EmulatorCount"] = deviceMax;
                    return;
                }

                // Any other type that is not one of these two codes, or a failed check with the
                // accepted type, falls through and does nothing until the next tick.
                if (licenseType.Equals("SMAPLV03_VR") || licenseType.Equals("SMAPLV03_VD"))
                {
                    ButtonConfig[] buttons = { new ButtonConfig("OK", _ => true) };
                    Dialog dialog = new Dialog("Your license is out of date", buttons);

                    if (dialog.ShowDialog() == true)
                    {
                        var workspace = Application.Current.Windows
                                  .OfType<Workspace>()
                                  .FirstOrDefault();
                        if (workspace != null)
                        {
                            // Cancelling Closing turns the following Close() into a hide, so the
                            // Workspace window is hidden rather than closed before Login is shown.
                            workspace.Closing += (s, e) =>
                            {
                                e.Cancel = true;
                                workspace.Visibility = Visibility.Hidden;
                            };
                            workspace.Close();
                            loginWithAPI.CheckOutLogin();
                            // Both keys are removed so the next tick, or any reader, finds no
                            // stale login; a later tick then takes the catch path.
                            Application.Current.Properties.Remove("CachedPassword");
                            Application.Current.Properties.Remove("EmulatorCount");
                            var loginWindow = new Login();
                            loginWindow.Show();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including a missing cached password, a null loginWithAPI or a
                // failed API call, gets the same log-out sequence as a rejected licence.
                ButtonConfig[] buttons = {new ButtonConfig("OK", _ => true)};
                Dialog dialog = new Dialog("Your license is out of date",buttons);

                if (dialog.ShowDialog() == true)
                {
                    var workspace = Application.Current.Windows.OfType<Workspace>().FirstOrDefault();
                    if (workspace != null)
                    {
                        workspace.Closing += (s, e) =>
                        {
                            e.Cancel = true;
                            workspace.Visibility = Visibility.Hidden;
                        };
                        workspace.Close();
                        loginWithAPI.CheckOutLogin();
                        Application.Current.Properties.Remove("CachedPassword");
                        Application.Current.Properties.Remove("EmulatorCount");
                        var loginWindow = new Login();
                        loginWindow.Show();
                    }
                }
            }
        }

    }
}
