/*
 * Only loads the XAML-defined content; the class holds no fields, handlers or logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for SendTextAction.xaml
    /// </summary>
    public partial class SendTextAction : UserControl
    {
        public SendTextAction()
        {
            InitializeComponent();
        }
    }
}
