/*
 * Keeps a bound device list in step with the serials reported by Adb.Devices(), updating it in
 * place.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Core.Models;
using Core.Utils;

namespace SMAP_Developer_Ver2.Helpers
{
	public static class VmHelper
	{
		public static void LoadDevices(ObservableCollection<Device> list)
		{
			// If EmulatorCount is missing or not an int, the limit is 0, so every device is
			// removed.
			int limit = Application.Current.Properties["EmulatorCount"] is int count ? count : 0;
			// For example, with EmulatorCount 2 and three serials, only the first two are kept.
			var serials = Adb.Devices().Take(limit).ToList();

			// ToList copies the items first, because removing while enumerating the collection
			// would throw.
			foreach (var gone in list.Where(d => !serials.Contains(d.DeviceName)).ToList())
			{
				list.Remove(gone);
			}
			foreach (var serial in serials.Where(s => list.All(d => d.DeviceName != s)))
			{
				list.Add(new Device(serial));
			}
		}
	}
}
