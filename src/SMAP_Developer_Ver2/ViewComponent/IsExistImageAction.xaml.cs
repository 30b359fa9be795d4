/*
 * Code-behind that only loads the XAML content; any behavior of this editor lives in the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for IsExistImageAction.xaml
    /// </summary>
    public partial class IsExistImageAction : UserControl
    {
        public IsExistImageAction()
        {
            InitializeComponent();
        }
    }
}
