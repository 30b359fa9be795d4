using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for SendKeyAction.xaml
    /// </summary>
    public partial class SendKeyAction : UserControl
    {
        private bool isRecording = false;

        public SendKeyAction()
        {
            InitializeComponent();
            KeyPressTextBox.GotFocus += KeyPressTextBox_GotFocus;
            KeyPressTextBox.LostFocus += KeyPressTextBox_LostFocus;
        }

        // Start capturing keypress when TextBox is focused
        private void KeyPressTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            StartRecording();
        }

        // Stop capturing keypress when TextBox loses focus
        private void KeyPressTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            StopRecording();
        }

        private void StartRecording()
        {
            isRecording = true;
            KeyPressTextBox.Clear();

            // Subscribe to the PreviewKeyDown event on the main window
            Window mainWindow = Window.GetWindow(this);
            if (mainWindow != null)
            {
                mainWindow.PreviewKeyDown += MainWindow_PreviewKeyDown;
            }
            this.Focus();
        }

        private void StopRecording()
        {
            isRecording = false;

            // Unsubscribe from the PreviewKeyDown event
            Window mainWindow = Window.GetWindow(this);
            if (mainWindow != null)
            {
                mainWindow.PreviewKeyDown -= MainWindow_PreviewKeyDown;
            }
        }

        // This method will handle the key presses when recording is active
        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (isRecording)
            {
                var key = e.Key.ToString();
                if (e.Key == Key.Space)
                {
                    key = "Space"; // Display "Space" for the spacebar
                }
                else if (e.Key == Key.Return)
                {
                    key = "Enter";  // Optionally handle Enter
                }

                KeyPressTextBox.Text = key;
                e.Handled = true;  // Mark the event as handled
            }
        }

    }
}
