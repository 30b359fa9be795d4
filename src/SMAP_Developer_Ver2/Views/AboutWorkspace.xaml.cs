/*
 * Code-behind for a user control that only loads its markup.
 */
using System.Windows.Controls;

namespace SMAP_Developer_Ver2.Views
{
	public partial class AboutWorkspace : UserControl
	{
		public AboutWorkspace()
		{
			InitializeComponent();
		}
	}
}
