/*
 * Backs a WPF workflow editor: it reads a workflow JSON file into a WorkflowModel and copies its
 * global variables, user data and actions into observable collections that the view binds to and
 * edits. Edits stay in those collections until ExecuteSaveCommand copies them back into the model,
 * in collection order, serializes it and writes the file. Adding, removing and moving actions
 * changes both ListAction and WorkflowModel.WorkFlow, so the two keep the same order. Selecting an
 * action builds its detail control by reflection from a naming convention. Only the two
 * parameterized constructors create the commands and collections.
 */
using System;
using System.Collections.Generic;
using Core.Workflow;
using Core.Workflow.JsonDefinition;
using Core.Workflow.JsonDefinition.BasicActions;
using Core.Workflow.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SMAP_Developer_Ver2.Helpers;
using SMAP_Developer_Ver2.Views;
using SMAP_Developer_Ver2.ViewComponent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TextBox = System.Windows.Controls.TextBox;
using Image = System.Windows.Controls.Image;

namespace SMAP_Developer_Ver2.ViewModels
{
    public class FlowEditorViewModel : INotifyPropertyChanged
    {
        #region Property

        private WorkflowModel _workflowModel;

        private string _filePath;

        private int _selectedTabIndex;

        /// <summary>
        /// Created once and never replaced by this class, so UpdateListAction can clear and refill
        /// it in place and bindings to this instance keep working.
        /// </summary>
        private ObservableCollection<BaseAction> _listAction = new ObservableCollection<BaseAction>();

        private BaseAction _selectedAction;

        /// <summary>
        /// Holds a copy of the model's list. Additions and removals here reach WorkflowModel only
        /// when ExecuteSaveCommand runs.
        /// </summary>
        private ObservableCollection<GlobalVariables> _globalVariables;

        private ObservableCollection<UserData> _userData;

        private UserControl _viewComponent;

        public string FilePath
        {
            get => _filePath;
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    OnPropertyChanged(nameof(FilePath));
                }
            }
        }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                if (_selectedTabIndex != value)
                {
                    _selectedTabIndex = value;
                    OnPropertyChanged(nameof(SelectedTabIndex));
                }
            }
        }

        public ObservableCollection<GlobalVariables> GlobalVariables
        {
            get => _globalVariables;
            set
            {
                _globalVariables = value;
                OnPropertyChanged(nameof(GlobalVariables));
            }
        }

        public ObservableCollection<UserData> UserDatas
        {
            get => _userData;
            set
            {
                _userData = value;
                OnPropertyChanged(nameof(UserDatas));
            }
        }

        public WorkflowModel WorkflowModel
        {
            get => _workflowModel;
            set
            {
                if (_workflowModel != value)
                {
                    _workflowModel = value;
                    OnPropertyChanged(nameof(WorkflowModel));
                }
            }
        }

        public ObservableCollection<BaseAction> ListAction
        {
            get => _listAction;
            set
            {
                _listAction = value;
                OnPropertyChanged(nameof(ListAction));
            }
        }

        /// <summary>
        /// Every set rebuilds the detail control, even when the same action is assigned again, so
        /// the view always gets a fresh control bound to the current action.
        /// </summary>
        public BaseAction SelectedAction
        {
            get => _selectedAction;
            set
            {
                _selectedAction = value;
                OnPropertyChanged(nameof(SelectedAction));
                UpdateViewComponent();
            }
        }

        public UserControl ViewComponent
        {
            get => _viewComponent;
            set
            {
                _viewComponent = value;
                OnPropertyChanged(nameof(ViewComponent));
            }
        }

        public ICommand AddActionCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand RemoveGlobalVariableCommand { get; set; }
        public ICommand AddGlobalVariableCommand { get; set; }
        public ICommand RemoveUserDataCommand { get; set; }
        public ICommand AddUserDataCommand { get; set; }
        public ICommand AddItemCommand { get; set; }
        public ICommand RemoveActionCommand { get; set; }
        #endregion

        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BackRequested;
        #endregion
        /// <summary>
        /// Commands are created before loading. Because LoadWorkflow rethrows, a missing or
        /// unparsable file makes this constructor throw.
        /// </summary>
        public FlowEditorViewModel(string filePath)
        {
            InitializeCommands();
            FilePath = filePath;
            LoadWorkflow(filePath);
        }

        public FlowEditorViewModel(WorkflowModel workflowModel, string filePath = null)
        {
            InitializeCommands();
            FilePath = filePath;
            WorkflowModel = workflowModel;
            // Wraps the model's current items in new collections. A null list on the passed model
            // makes the ObservableCollection constructor throw ArgumentNullException.
            GlobalVariables = new ObservableCollection<GlobalVariables>(WorkflowModel.GlobalVariables);
            UserDatas = new ObservableCollection<UserData>(WorkflowModel.UserData);
            UpdateListAction();
        }

        private void InitializeCommands()
        {
            AddActionCommand = new RelayCommand(ExecuteAddAction);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            RemoveGlobalVariableCommand = new RelayCommand<GlobalVariables>(ExecuteRemoveGlobalVariable);
            AddGlobalVariableCommand = new RelayCommand(ExecuteAddGlobalVariableCommand);
            RemoveUserDataCommand = new RelayCommand<UserData>(ExecuteRemoveUserData);
            AddUserDataCommand = new RelayCommand(ExecuteAddUserDataCommand);
            AddItemCommand = new RelayCommand(AddItemToTabIndex);
            RemoveActionCommand = new RelayCommand<BaseAction>(RemoveAction);
        }

        /// <summary>
        /// Creates no commands and leaves GlobalVariables and UserDatas null, so the add and remove
        /// commands and saving need one of the other constructors.
        /// </summary>
        public FlowEditorViewModel()
        {
            _workflowModel = new WorkflowModel();
        }

        private void LoadWorkflow(string filePath)
        {
            try
            {
                string jsonData = File.ReadAllText(filePath);

                if (WorkflowModel == null)
                {
                    WorkflowModel = new WorkflowModel();
                }

                // ParseWorkflow fills the model from the JSON text. The collections below are
                // built only after it, so they reflect the parsed file.
                WorkflowModel.ParseWorkflow(jsonData);

                GlobalVariables = new ObservableCollection<GlobalVariables>(WorkflowModel.GlobalVariables);

                UserDatas = new ObservableCollection<UserData>(WorkflowModel.UserData);

                OnPropertyChanged(nameof(GlobalVariables));
                OnPropertyChanged(nameof(UserDatas));
                UpdateListAction();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error loading workflow from file: {ex.Message}");
                // Rethrows after logging so the caller, usually the constructor, sees the failure
                // instead of getting an empty editor.
                throw;
            }
        }

        private void UpdateListAction()
        {
            // Rebuilds from the model rather than patching the list, so the displayed order always
            // matches WorkFlow. The items are the same objects, not copies.
            ListAction.Clear();

            if (WorkflowModel?.WorkFlow != null)
            {
                foreach (var action in WorkflowModel.WorkFlow)
                {
                    ListAction.Add(action);
                }
            }
        }

        private void ExecuteBackCommand()
        {
            BackRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The dialog lists display names, the keys from GetAvailableActions. The chosen key maps
        /// back to the class name that CreateAction receives.
        /// </summary>
        protected void ExecuteAddAction()
        {
            var availableActions = GetAvailableActions();

            var addActionDialog = new AddActionDialog(availableActions.Keys.ToList());

            if (addActionDialog.ShowDialog() == true)
            {
                string selectedActionType = addActionDialog.SelectedActionType;

                string fullActionTypeName = availableActions[selectedActionType];

                // The base name is the spaced display name, so a type named ReadFile yields names
                // such as "Read File1".
                string actionName = GenerateNextActionName(selectedActionType);

                var newAction = WorkflowModel.CreateAction(
                    Guid.NewGuid(),
                    actionName,
                    fullActionTypeName,
                    null,
                    WorkflowModel
                );

                // The action goes into the model first; UpdateListAction then copies it into
                // ListAction.
                WorkflowModel.AddAction(newAction);
                
                UpdateListAction();
            }
        }

        /// <summary>
        /// Counts up from 1 until no entry in ListAction has that name. With "Read File1" and "Read
        /// File2" present, it tries 1 and 2 and returns "Read File3". Only ListAction is checked.
        /// </summary>
        private string GenerateNextActionName(string baseActionName)
        {
            int actionNumber = 1;
            string actionName = $"{baseActionName}{actionNumber}";

            while (ListAction.Any(a => a.ActionName == actionName))
            {
                actionNumber++;
                actionName = $"{baseActionName}{actionNumber}";
            }

            return actionName; 
        }


        public void ExecuteSaveCommand()
        {

            // With no path yet, the user picks one. Cancelling returns before any model list is
            // touched, so nothing changes.
            if (string.IsNullOrEmpty(FilePath))
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "JSON Files (*.json)|*.json",
                    Title = "Save Workflow"
                };

                if (saveFileDialog.ShowDialog() == true)
                {
                    FilePath = saveFileDialog.FileName;
                }
                else
                {
                    return;
                }

            }

            // Each model list is cleared and refilled from its editable collection, so removals
            // made in the editor are saved as well.
            WorkflowModel.GlobalVariables.Clear();

            foreach (var variable in GlobalVariables)
            {
                WorkflowModel.GlobalVariables.Add(variable);
            }

            WorkflowModel.UserData.Clear();

            foreach (var userData in UserDatas)
            {
                WorkflowModel.UserData.Add(userData);
            }

            // ListAction decides the saved order of actions.
            WorkflowModel.WorkFlow.Clear();

            foreach (var action in ListAction)
            {
                WorkflowModel.WorkFlow.Add(action);
            }

            string jsonData = WorkflowModel.ToJson();

            // Overwrites any existing file at FilePath.
            File.WriteAllText(FilePath, jsonData);
        }



        private void ExecuteRemoveGlobalVariable(GlobalVariables variable)
        {
            if (variable != null && GlobalVariables.Contains(variable))
            {
                GlobalVariables.Remove(variable);
            }
        }

        /// <summary>
        /// No uniqueness check is made, so repeated use adds several entries that all have the key
        /// "New Key".
        /// </summary>
        private void ExecuteAddGlobalVariableCommand()
        {
            string key = "New Key";
            string value = "";

            GlobalVariables.Add(new GlobalVariables(key, value));
        }

        private void ExecuteRemoveUserData(UserData userData)
        {
            if (userData != null && UserDatas.Contains(userData))
            {
                UserDatas.Remove(userData);
            }
        }

        private void ExecuteAddUserDataCommand()
        {
            string key = "New Input";
            string value = "Text";
            UserDatas.Add(new UserData(key, value));
            // Writes each entry to the console through its ToString.
            foreach (var userData in UserDatas)
            {
                Console.WriteLine(userData);
            }
        }

        /// <summary>
        /// Tab 0 holds global variables and tab 1 holds user data. Any other index only logs a
        /// message.
        /// </summary>
        private void AddItemToTabIndex()
        {
            if (SelectedTabIndex == 0)
            {
                ExecuteAddGlobalVariableCommand();

            }
            else if (SelectedTabIndex == 1)
            {
                ExecuteAddUserDataCommand();
            }
            else
            {
                Console.WriteLine("SelectedTabIndex is not properly set.");
            }
        }
        /// <summary>
        /// Removes the action from ListAction by reference and from WorkFlow by matching Id, so the
        /// model entry is found even when it is a different instance with the same Id.
        /// </summary>
        protected void RemoveAction(BaseAction action)
        {
            if (action != null)
            {
                ListAction.Remove(action);
                if (WorkflowModel?.WorkFlow != null)
                {
                    var actionToRemove = WorkflowModel.WorkFlow.FirstOrDefault(a => a.Id == action.Id);
                    
                    if (actionToRemove != null)
                    {
                        WorkflowModel.WorkFlow.Remove(actionToRemove);
                    }
                }

                // Setting SelectedAction to null already clears ViewComponent through
                // UpdateViewComponent. The extra assignment makes this explicit.
                if (SelectedAction == action)
                {
                    SelectedAction = null;
                    ViewComponent = null;
                }
            }
        }

        /// <summary>
        /// Both indexes come from ListAction and the same pair is applied to WorkFlow, which
        /// assumes the two lists hold the same actions in the same order, as UpdateListAction and
        /// RemoveAction keep them.
        /// </summary>
        public void MoveItemInList(BaseAction draggedItem, BaseAction targetItem)
        {
            if (draggedItem == null || targetItem == null || draggedItem.Equals(targetItem))
                return;

            int draggedIndex = ListAction.IndexOf(draggedItem);
            int targetIndex = ListAction.IndexOf(targetItem);

            if (draggedIndex < 0 || targetIndex < 0)
                return;

            try
            {
                if (WorkflowModel?.WorkFlow != null)
                {
                    // Move takes the item out and inserts it at the target index. In [A,B,C,D],
                    // dragging A onto D gives [B,C,D,A]. The model moves first, so if the second
                    // move throws, the two lists differ until the next rebuild.
                    WorkflowModel.WorkFlow.Move(draggedIndex, targetIndex);
                }
                ListAction.Move(draggedIndex, targetIndex);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error moving item: {ex.Message}");
            }
        }

        /// <summary>
        /// \B matches only inside a word, so a space goes before each capital that is not the first
        /// letter. "ReadFileAction" becomes "Read File Action", and a run of capitals is split
        /// letter by letter, so "HTTPGet" becomes "H T T P Get".
        /// </summary>
        private static string SplitPascalCase(string input)
        {
            return Regex.Replace(input, "(\\B[A-Z])", " $1");
        }

        /// <summary>
        /// Scans the assembly that defines BaseAction for concrete subclasses in the two listed
        /// namespaces. The key is the spaced display name and the value is the class's short Name.
        /// ToDictionary throws ArgumentException if two such types give the same display name,
        /// including same-named classes in both namespaces.
        /// </summary>
        public static Dictionary<string, string> GetAvailableActions()
        {
            var assembly = typeof(BaseAction).Assembly;

            var namespaces = new[] { "Core.Workflow.JsonDefinition.SubActions", "Core.Workflow.JsonDefinition.BasicActions" };

            return assembly.GetTypes()
                .Where(t =>
                    t.Namespace != null &&
                    namespaces.Contains(t.Namespace) &&
                    typeof(BaseAction).IsAssignableFrom(t) &&
                    !t.IsAbstract)
                .ToDictionary(
                    t => SplitPascalCase(t.Name), 
                    t => t.Name 
                );
        }

        public void UpdateViewComponent()
        {
            if (SelectedAction == null)
            {
                ViewComponent = null;
                return;
            }

            // Convention: the control for an action type X is the class XAction in the
            // ViewComponent namespace. Type.GetType without an assembly name searches only the
            // calling assembly and the core library.
            var componentType = Type.GetType($"SMAP_Developer_Ver2.ViewComponent.{SelectedAction.ActionType}Action");
            if (componentType != null)
            {
                // Needs a public parameterless constructor. A type that is not a UserControl
                // leaves ViewComponent null through the as cast.
                ViewComponent = Activator.CreateInstance(componentType) as UserControl;
            }
            else
            {
                Console.WriteLine($"View for ActionType '{SelectedAction.ActionType}' not found.");
                ViewComponent = null;
            }
            if (ViewComponent != null)
            {
                // The control binds straight to the action object, so its edits change the same
                // instance that ListAction and WorkFlow hold.
                ViewComponent.DataContext = SelectedAction;
            }

            OnPropertyChanged(nameof(ViewComponent));
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
