/*
 * Code-behind for a WPF control that lists the file names in an ImageCaptured folder under the
 * current working directory and exposes one selected name for binding. The constructor makes the
 * control its own DataContext, so XAML bindings resolve to ImageNames and ImageName. Changes to
 * either property are announced through PropertyChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for FindAndClickAction.xaml
    /// </summary>
    public partial class FindAndClickAction : UserControl, INotifyPropertyChanged
    {
        private ObservableCollection<string> _imageNames = new ObservableCollection<string>();
        private string _imageName;

        public FindAndClickAction()
        {
            InitializeComponent();
            DataContext = this;
            LoadImageNames();
        }

        public ObservableCollection<string> ImageNames
        {
            get => _imageNames;
            set
            {
                _imageNames = value;
                OnPropertyChanged(nameof(ImageNames));
            }
        }

        public string ImageName
        {
            get => _imageName;
            set
            {
                // The equality check skips notification when the same name is assigned again, so
                // bindings are not refreshed for no change.
                if (_imageName != value)
                {
                    _imageName = value;
                    OnPropertyChanged(nameof(ImageName));
                }
            }
        }

        private void LoadImageNames()
        {
            // The folder is resolved against the process's current directory, not the executable's
            // location, so a different working directory finds a different folder or none.
            string imageFolderPath = Path.Combine(Directory.GetCurrentDirectory(), "ImageCaptured");
            // If the folder is missing, the list is left as it was (empty on first load) and no
            // exception is raised.
            if (Directory.Exists(imageFolderPath))
            {
                string[] imageFiles = Directory.GetFiles(imageFolderPath);
                // Clearing first makes a repeated call replace the list rather than append
                // duplicate names.
                ImageNames.Clear();
                foreach (string filePath in imageFiles)
                {
                    // Only the name is kept, e.g. "a.png" from ".../ImageCaptured/a.png"; GetFiles
                    // here lists top-level files only, so subfolders are not included.
                    ImageNames.Add(Path.GetFileName(filePath));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
