/*
 * Code-behind for a WPF user control that only builds its XAML-defined layout and adds no
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for ClickOnPositionAction.xaml
    /// </summary>
    public partial class ClickOnPositionAction : UserControl
    {
        public ClickOnPositionAction()
        {
            InitializeComponent();
        }
    }
}
