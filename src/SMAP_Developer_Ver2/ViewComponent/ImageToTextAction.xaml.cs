/*
 * Builds the control from its XAML markup only; the code-behind adds no state, handlers or logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for ImageToTextAction.xaml
    /// </summary>
    public partial class ImageToTextAction : UserControl
    {
        public ImageToTextAction()
        {
            InitializeComponent();
        }

    }
}
