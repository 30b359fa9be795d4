/*
 * Drives the automation screen for one script file: it reads the file into ImportedObjects,
 * refreshes ListDevices and rechecks the licence every 30 seconds, and starts, pauses, resumes or
 * stops automation for one device or for all selected devices. Starting a device runs the script
 * as is, reuses saved per-device user data, or asks for values in an InputValue dialog. In each
 * case ImportedObjects is rebuilt before Device.StartAuto receives a delegate from
 * BuildAutoThread, and that delegate reads ImportedObjects only when it runs. Importing a
 * spreadsheet writes one user-data JSON file per device, pairing devices with rows by position.
 * Cleanup stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Core.APIInteract;
using Core.Models;
using Core.JsonInteract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SMAP_Developer_Ver2.Controller;
using SMAP_Developer_Ver2.Helpers;
using SMAP_Developer_Ver2.Views;

namespace SMAP_Developer_Ver2.ViewModels
{
    public class AutoMenuViewModel: ViewModelBase
    {
        private string? _filePath;
        private ObservableCollection<FileItem> _importedObjects;
        private bool _isAllSelected;
        private string? _backupJsonBody;
        private LoginWithAPI _loginWithAPI;
        private readonly Timer? _timerCheckDevices;
        private ObservableCollection<Device> _listDevices;
        private readonly ImportExcel _importExcel;
        /// <summary>
        /// Filled only by BtnImportData: the key is the device's ToString text, and the value maps
        /// each spreadsheet column name to that device's cell value.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _deviceAssignments;
        private bool _hasUserDatasFiles;
        private readonly UIGenerate uiGenerate = new UIGenerate();
        /// <summary>
        /// Static, so every instance reads and writes the same label, but only the instance that
        /// sets it raises the change notification.
        /// </summary>
        public static string _runningFileName;

        /// <summary>
        /// Keeps the constructor's path so StartDevice can reset FilePath to it before each start.
        /// </summary>
        public string? BackUpFilePath;

        public AutoMenuViewModel(string filePath)
        {
            FilePath = filePath;
            ImportedObjects = new ObservableCollection<FileItem>();
            ListDevices = new ObservableCollection<Device>();
            _deviceAssignments = new Dictionary<string, Dictionary<string, string>>();

            // Command
            RunAllCommand = new RelayCommand(BtnRunAll);
            PauseAllCommand = new RelayCommand(BtnPauseAll);
            StopAllCommand = new RelayCommand(BtnStopAll);
            ImportDataCommand = new RelayCommand(BtnImportData);
            BackCommand = new RelayCommand(BackButtonAction);
            StartCommand = new RelayCommand<Device>(StartDevice);
            ReloadDeviceCommand = new RelayCommand<Device>(ReloadDevice);
            PauseCommand = new RelayCommand<Device>(PauseDevice);
            ResumeCommand = new RelayCommand<Device>(ResumeDevice);
            StopCommand = new RelayCommand<Device>(StopDevice);
            UserDataCommand = new RelayCommand<Device>(EditUserData);
            MirrorAllCommand = new RelayCommand(MirrorAll);
            this._loginWithAPI = new LoginWithAPI();

            LoadFileContent();
            LoadDevices();

            BackUpFilePath = FilePath;

            _importExcel = new ImportExcel();

            // The timer is created last, so every field is assigned before the first tick: a due
            // time of 0 fires it at once on a pool thread, then every 30 seconds.
            _timerCheckDevices = new Timer(TimerCheckDevicesTick, null, 0, 30000);
        }

        // path file
        public string? FilePath
        {
            get => _filePath;
            set 
            {
                // SetProperty returns true only when the value really changes, so the label is
                // rebuilt only then, e.g. "C:\s\run.json" gives "Running: run.json".
                if (SetProperty(ref _filePath, value))
                {
                    RunningFileName = "Running: " + Path.GetFileName(_filePath);
                }
            } 
        }
        
        public bool HasUserDatasFiles
        {
            get => _hasUserDatasFiles;
            set => SetProperty(ref _hasUserDatasFiles, value);
        }
        // list FileItem (class save Content and FileName)
        public ObservableCollection<FileItem> ImportedObjects
        {
            get => _importedObjects;
            set => SetProperty(ref _importedObjects, value);
        }

        //list device
        public ObservableCollection<Device> ListDevices
        {
            get => _listDevices;
            set => SetProperty(ref _listDevices, value);
        }

        public string RunningFileName
        {
            get => _runningFileName;
            set
            {
                if (_runningFileName != value)
                {
                    _runningFileName = value;
                    OnPropertyChanged(nameof(RunningFileName));
                }
            }
        }

        #region Device Functions
        private void EditUserData(Device? device)
        {
            if (device == null) return;
            // A null result means no saved user-data file exists for this device and script.
            string folderPath = new UIGenerate().CheckUserDatasFiles(device, BackUpFilePath);
            if (folderPath == null)
            {
                Dialog dialog = new Dialog("No Previous User Datas Found!!!");
                dialog.ShowDialog();
                return;
            }
            string fileContent = File.ReadAllText(folderPath);
            if (string.IsNullOrEmpty(fileContent))
            {
                Dialog dialog = new Dialog("No User Datas Found!!!");
                dialog.ShowDialog();
                return;
            }
            var backupJson = JsonConvert.DeserializeObject<JObject>(fileContent);
            if (backupJson != null)
            {
                // The last argument is true here and false in ShowInputValueDialogAndStart; the
                // window edits the file at folderPath directly.
                var inputValue = new InputValue(folderPath, device, backupJson, true);
                inputValue.ShowDialog();  // Use ShowDialog to wait for user input
            }


        }

        public bool IsAllSelected
        {
            get => _isAllSelected;
            set
            {
                // Setting this overwrites IsSelected on every device, including devices that were
                // changed by hand earlier.
                if (SetProperty(ref _isAllSelected, value))
                {
                    UpdateAllDevicesSelection(value);
                }
            }
        }

        public ICommand RunAllCommand { get; }
        public ICommand PauseAllCommand { get; }
        public ICommand StopAllCommand { get; }
        public ICommand ImportDataCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand StartCommand { get; }
        public ICommand ReloadDeviceCommand { get;  }
        public ICommand PauseCommand { get; }
        public ICommand ResumeCommand { get; }
        public ICommand StopCommand { get; }
        public ICommand UserDataCommand { get; }
        public ICommand MirrorAllCommand { get; }

        public event EventHandler? BackRequested;

        #endregion

        private void LoadFileContent()
        {
            // With a missing or empty path nothing is added, and ImportedObjects stays empty.
            if (!string.IsNullOrEmpty(FilePath) && File.Exists(FilePath))
            {
                try
                {
                    string fileContent = File.ReadAllText(FilePath);
                    FileItem fileItem = new FileItem
                    {
                        FilePath = FilePath,
                        Content = fileContent,
                    };
                    ImportedObjects.Add(fileItem);
                }
                catch (Exception ex)
                {
                    // Read errors are only logged, so the screen still opens, with no script
                    // loaded.
                    Console.WriteLine($"Error loading file: {ex.Message}");
                }
            }
        }

        // Load device list
        private void LoadDevices()
        {
            VmHelper.LoadDevices(ListDevices);
        }

        private void UpdateAllDevicesSelection(bool isSelected)
        {
            foreach (var device in ListDevices)
            {
                device.IsSelected = isSelected;
            }
        }

        private void TimerCheckDevicesTick(object? state)
        {
            // The timer runs on a pool thread, so Invoke moves the device reload and the licence
            // check onto the UI thread, where the collection changes and any dialogs must happen.
            // The licence task is not awaited.
            Application.Current.Dispatcher.Invoke(() =>
            {
                LoadDevices();
                _ = AuthenticateUserAsync();
            });
        }

        private void BtnRunAll()
        {
            foreach (var device in ListDevices)
            {
                if (device.IsSelected)
                {
                    // Each selected device gets its own delegate, and with it its own
                    // AutoController over the shared ImportedObjects.
                    device.StartAuto(BuildAutoThread(device));
                }
            }
        }

        private void ReloadDevice(Device? device)
        {
            // The device argument is ignored: the whole list is reloaded, as on a timer tick.
            VmHelper.LoadDevices(ListDevices);
        }

        private void BtnPauseAll()
        {
            foreach (var device in ListDevices)
            {
                if (device.IsSelected)
                {
                    device.PauseAuto();
                }
            }
        }

        private void BtnStopAll()
        {
            foreach (var device in ListDevices)
            {
                if (device.IsSelected)
                {
                    // Goes through StopDevice, so stopping one device and stopping all selected
                    // devices follow the same path.
                    StopDevice(device);
                }
            }
        }

        private void BtnImportData()
        {
            try
            { 
                // Returns the column names, the parsed JSON and the chosen spreadsheet path; if
                // any of the three is missing, the import stops before touching existing
                // assignments.
                var columns = _importExcel.SelectAndParseJsonFile(FilePath, out JArray? jsonData, out string? csvFilePath);
                if (columns == null || jsonData == null || string.IsNullOrEmpty(csvFilePath))
                {
                    MessageBox.Show("Failed to select or parse files.");
                    return;
                }

                var parsedCredentials = _importExcel.ImportExcelCredentials(csvFilePath);

                // deviceAssignments
                _deviceAssignments.Clear();

                // Devices and rows are paired by position: with 3 devices and 2 rows, devices 0
                // and 1 get rows 0 and 1, and the loop breaks before device 2.
                int deviceIndex = 0;
                foreach (var device in ListDevices)
                {
                    if (deviceIndex >= parsedCredentials.Count)
                        break;

                    var rowData = parsedCredentials[deviceIndex];

                    // columns
                    var deviceAssignment = columns
                        .Where(key => rowData.ContainsKey(key))
                        .ToDictionary(t => t, t => rowData[t]);

                    // Only columns present in the row are kept: columns [User, Pass] with a row
                    // holding only User give {User: value}. An empty result writes no file for
                    // that device.
                    if (deviceAssignment.Count > 0)
                    {
                        string? name = Convert.ToString(device);
                        _deviceAssignments[name] = deviceAssignment;
                        // The script file is read again for each device, because the user-data
                        // path is derived from the device name and the script text.
                        string userDataFilePath = uiGenerate.GetUserDataFilePath(device.DeviceName, File.ReadAllText(FilePath));
                        Directory.CreateDirectory(Path.GetDirectoryName(userDataFilePath));
                        File.WriteAllText(userDataFilePath, JsonConvert.SerializeObject(deviceAssignment));
                    }

                    deviceIndex++;
                }

                // On success the dialog shows only the spreadsheet's file name.
                Dialog dialog = new Dialog(Path.GetFileName(csvFilePath));
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error: {ex.Message}");
            }
        }



        private void StartDevice(Device? device)
        {
            if(device == null) return;

            // restore to original
            if (FilePath != BackUpFilePath)
            {
                // Undoes any path change made earlier, so each start parses the script file chosen
                // when the screen opened.
                FilePath = BackUpFilePath;
            }

            // This local instance hides the uiGenerate field, and the backup set below lives only
            // on it. ShowInputValueDialogAndStart uses the field instead.
            var uiGenerate = new UIGenerate();

            // 1) Parse JSON
            var (backupJson, userDataNode, workingJson,jsonString) = uiGenerate.LoadAndParseJson(FilePath);
            if (userDataNode == null)
            {
                Dialog dialog = new Dialog("Invalid JSON format");
                dialog.ShowDialog();
                return;
            }

            // 2) Save original backup
            uiGenerate._backupJson = (backupJson != null) ? new JObject(backupJson) : new JObject();
            var backupJsonCopy = uiGenerate._backupJson;

            // 3) No user data? Init and run
            if (backupJson == null || !backupJson.Properties().Any())
            {
                // With no backup or an empty one there is nothing to fill in, so the parsed script
                // runs unchanged.
                uiGenerate.InitializeImportedObjects(ImportedObjects, workingJson.ToString());
                device.StartAuto(BuildAutoThread(device));
                return;
            }

            // 4) Has user data? Attempt to load from file
            var userDataFilePath = uiGenerate.GetUserDataFilePath(device.DeviceName, jsonString);
            // With no saved file for this device and script, the user is always asked for values.
            if (File.Exists(userDataFilePath))
            {
                var savedUserData = uiGenerate.LoadUserDataFromFile(userDataFilePath);
                if (savedUserData == null)
                {
                    MessageBox.Show("Failed to load saved UserData.");
                    ShowInputValueDialogAndStart(device, backupJsonCopy, FilePath, workingJson, ImportedObjects, BuildAutoThread);
                    return;
                }

                // Compare original userDataNode with savedUserData
                var userDataNodeObj = userDataNode["UserData"] as JObject;
                // A missing UserData object counts as not equal, and so does any difference
                // reported by AreJObjectsEqual.
                bool areEqual = userDataNodeObj != null
                    && uiGenerate.AreJObjectsEqual(userDataNodeObj, savedUserData).equal;

                // If user didn't modify data body, load saved data
                if (areEqual && savedUserData.HasValues)
                {
                    // Reuses the saved values only when the script's UserData matches the saved
                    // data and the saved data is not empty. Otherwise the dialog is shown.
                    uiGenerate.LoadAndResumeWithSavedUserData(device, savedUserData, userDataNode, workingJson, ImportedObjects, BuildAutoThread);
                }
                else
                {
                    ShowInputValueDialogAndStart(device, backupJsonCopy, FilePath, workingJson, ImportedObjects, BuildAutoThread);
                }
            }
            else
            {
                ShowInputValueDialogAndStart(device, backupJsonCopy, FilePath, workingJson, ImportedObjects, BuildAutoThread);
            }
        }

        /// <summary>
        /// Starts the device in all cases except a failure after the dialog is accepted: with no
        /// backup fields, with the dialog cancelled, or with the dialog's edited JSON.
        /// </summary>
        public void ShowInputValueDialogAndStart(Device device, JObject backupJson, string filePath, JObject workingJson, ObservableCollection<FileItem> importedObjects, Func<Device, Action> buildAutoThread)
        {
            if (backupJson == null || !backupJson.Properties().Any())
            {
                uiGenerate.InitializeImportedObjects(importedObjects, workingJson.ToString());
                device.StartAuto(buildAutoThread(device));
                return;
            }

            var inputValueWindow = new InputValue(filePath, device, backupJson, false);
            // ShowDialog returns a bool?, so only an explicit true uses the edited JSON. False or
            // null falls through to the unmodified script.
            var result = inputValueWindow.ShowDialog();
            if (result == true)
            {
                try
                {
                    var updatedJson = inputValueWindow.GetUpdatedJson();
                    uiGenerate.InitializeImportedObjects(importedObjects, updatedJson);
                    device.StartAuto(buildAutoThread(device));
                }
                catch (Exception ex)
                {
                    // If reading or applying the edited JSON throws, the device is not started and
                    // the error is only logged.
                    Console.WriteLine($"Error executing workflow: {ex.Message}");
                }
            }
            else
            {
                uiGenerate.InitializeImportedObjects(importedObjects, workingJson.ToString());
                device.StartAuto(buildAutoThread(device));
            }
        }

        private void PauseDevice(Device? device)
        {
            if(device == null) return;
            device.PauseAuto();
        }

        private void ResumeDevice(Device? device)
        {
            if (device == null) return;
            device.ResumeAuto();
        }

        /// <summary>
        /// Internal rather than private because BtnStopAll and the per-device Stop command share
        /// it.
        /// </summary>
        internal void StopDevice(Device? device)
        {
            if(device == null) return;
            device.StopAuto();
        }

        /// <summary>
        /// Checks the cached password against the licence service under the "developer" role. Its
        /// result is never awaited by the caller.
        /// </summary>
        private async Task AuthenticateUserAsync()
        { 
            (bool isValid, string packageCode, string packageName, int emulatorCount) = await _loginWithAPI.CheckLicence(Application.Current.Properties["CachedPassword"].ToString(), "developer");
            if (isValid)
            {
                // A valid result with one of these two package codes stores the emulator count and
                // ends the check. Every other outcome falls through to the code test below.
                if (packageCode.Equals("SMAPLV01_VR") || packageCode.Equals("SMAPLV01_VD"))
                {
                    Application.Current.Properties["EmulatorCount"] = emulatorCount;
                    return;
                }
            }
            // Only these two codes log the user out. Any other code, valid or not, leaves the
            // screen as it is.
            if (packageCode.Equals("SMAPLV03_VR") || packageCode.Equals("SMAPLV03_VD"))
            {
                var okButtonConfig = new ButtonConfig("OK", _ => true, null);
                Dialog dialog2 = new Dialog("Your license is out of date", new[] { okButtonConfig });
                if (dialog2.ShowDialog() == true)
                {
                    // Only an open AutoMenu window is affected. If none is found, the user is not
                    // logged out even after pressing OK.
                    Window? workspace = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is AutoMenu);
                    if (workspace != null)
                    {
                        // This handler cancels the close and hides the window instead. It stays
                        // attached, so any later Close call on that window also only hides it.
                        workspace.Closing += (s, e) =>
                        {
                            e.Cancel = true;
                            workspace.Visibility = Visibility.Hidden;
                        };
                        workspace.Close();
                        _loginWithAPI.CheckOutLogin();
                        // clear cache
                        Application.Current.Properties.Remove("CachedPassword");
                        Application.Current.Properties.Remove("EmulatorCount");
                        var login = new Login();
                        login.Show();
                    }
                }
            }
        }

        private void MirrorAll()
        {
            try
            {
                // close all open app monitor
                WindowHelper.CloseAllWindowsByTitle("Multi monitor");

                // path executable
                string basePath = AppDomain.CurrentDomain.BaseDirectory;
                // The monitor folder is found three levels above the executable's directory, under
                // Assets\monitor.
                var appPath = new DirectoryInfo(Path.Combine(basePath, "..", "..","..","Assets","monitor"));

                // file info app.exe
                var processInfo = new ProcessStartInfo
                {
                    FileName = "app.exe",
                    UseShellExecute = true,  // true for using Shell execution
                    CreateNoWindow = false,  
                    WindowStyle = ProcessWindowStyle.Normal,
                    WorkingDirectory = appPath.FullName
                };
                Process.Start(processInfo);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred: {ex.Message}");
            }
        }

        private void BackButtonAction()
        {
            BackRequested?.Invoke(this, EventArgs.Empty);
        }

        // wrapper of auto execute
        private Action BuildAutoThread(Device device)
        {
            // The delegate is built now but runs later, when Device.StartAuto invokes it, so it
            // uses the ImportedObjects content present at that time.
            return () =>
                {
                    var autoRun = new AutoController(device, ImportedObjects);
                    // GetAwaiter().GetResult blocks the thread running the delegate until Run
                    // completes, and any exception from Run is rethrown on that thread.
                    Console.WriteLine(autoRun.Run().GetAwaiter().GetResult());
                };
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stops further ticks, and with them the device reloads and licence checks. Running
        /// automations are not stopped here.
        /// </summary>
        public void Cleanup()
        {
            // Stop all background tasks to prevent memory leaks
            _timerCheckDevices?.Dispose();
        }

        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
