using System.Windows;
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.ViewComponent
{
    /// <summary>
    /// Interaction logic for DelayAction.xaml
    /// </summary>
    public partial class DelayAction : UserControl
    {
        public DelayAction()
        {
            InitializeComponent();
        }
    }
}
