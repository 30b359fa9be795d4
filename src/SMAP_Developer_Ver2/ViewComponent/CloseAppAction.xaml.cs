/*
 * Code-behind for a WPF user control whose constructor only builds the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for CloseAppAction.xaml
    /// </summary>
    public partial class CloseAppAction : UserControl
    {
        public CloseAppAction()
        {
            InitializeComponent();
        }
    }
}
