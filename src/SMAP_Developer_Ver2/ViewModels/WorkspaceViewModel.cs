/*
 * Drives a workspace shell that shows one swappable UserControl through CurrentContent. The home
 * and about commands each build a fresh view and assign it, raising a change notification so the
 * bound host redraws. Exit only opens a modal dialog.
 */
using SMAP_Developer_Ver2.Helpers;
using SMAP_Developer_Ver2.ViewComponent;
using SMAP_Developer_Ver2.Views;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.ViewModels
{
    public class WorkspaceViewModel : ViewModelBase
    {

        private UserControl? _currentContent;
        public UserControl? CurrentContent
        {
            get => _currentContent;
            set
            {
                _currentContent = value;
                OnPropertyChanged(nameof(CurrentContent));
            }
        }


        // Commands
        public ICommand HomeCommand { get; }
        public ICommand AboutCommand { get; }
        public ICommand ExitCommand { get; }

        public ICommand FlowCommand { get; }

        public WorkspaceViewModel()
        {
            HomeCommand = new RelayCommand(OnHomeExecuted);
            ExitCommand = new RelayCommand(OnExitExecuted);
            AboutCommand = new RelayCommand(OnAboutExecuted);
			// Runs the home handler directly so CurrentContent holds a view before any binding
			// reads it; otherwise the workspace would start with null content.
			OnHomeExecuted();
		}

        private void OnAboutExecuted()
        {
            AboutWorkspace about = new AboutWorkspace();
            CurrentContent = about;
        }

        private void OnHomeExecuted()
        {
            // Each call creates a new view model, so state from a previously shown home view is
            // not carried over.
            HomeWorkspaceViewModel homeContext = new HomeWorkspaceViewModel();

            HomeWorkspace home = new HomeWorkspace()
            {
                DataContext = homeContext
            };

            CurrentContent = home;
        }

        private void OnExitExecuted()
        {
            // Show the exit dialog instead of immediately closing
            ExitDialog exitDialog = new ExitDialog();
            // ShowDialog blocks until the dialog closes; its result is ignored, and nothing here
            // closes the window.
            exitDialog.ShowDialog();
        }
	}
}
