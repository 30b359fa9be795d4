/*
 * Closes every window with a given title, both inside this application and in any other running
 * process.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace SMAP_Developer_Ver2.Helpers
{
	public static class WindowHelper
	{
		public static void CloseAllWindowsByTitle(string title)
		{
			// The copy is needed because Close changes Application.Current.Windows.
			foreach (var window in Application.Current.Windows.OfType<Window>().Where(w => w.Title == title).ToList())
			{
				window.Close();
			}
			foreach (var process in Process.GetProcesses().Where(p => p.MainWindowTitle == title))
			{
				// This only posts a close request; it does not wait for the process or force it.
				process.CloseMainWindow();
			}
		}
	}
}
