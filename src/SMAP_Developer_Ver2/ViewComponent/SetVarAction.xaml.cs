/*
 * Code-behind that only initializes the XAML markup, with no state or event handling added here.
 */
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for SetVarAction.xaml
    /// </summary>
    public partial class SetVarAction : UserControl
    {
        public SetVarAction()
        {
            InitializeComponent();
        }
    }
}
