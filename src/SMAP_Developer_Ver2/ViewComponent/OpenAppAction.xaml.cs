/*
 * Constructs the control from its XAML definition and adds no state, handlers or other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for OpenAppAction.xaml
    /// </summary>
    public partial class OpenAppAction : UserControl
    {
        public OpenAppAction()
        {
            InitializeComponent();
        }
    }
}
