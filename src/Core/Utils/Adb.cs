/*
 * Runs adb, found through the AdbPath setting, against one device by serial, or without -s when
 * the serial is null.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;

namespace Core.Utils
{
    public static class Adb
    {
        public static string Run(string serial, params string[] args) => Encoding.UTF8.GetString(RunBytes(serial, args));

        public static byte[] RunBytes(string serial, params string[] args) =>
            ExternalProgram.Run(ConfigurationManager.AppSettings["AdbPath"], serial == null ? args : ["-s", serial, .. args]);

        /// <summary>
        /// Skips the header line. Only lines reading serial, tab, device count, so offline or
        /// unauthorized devices drop out.
        /// </summary>
        public static List<string> Devices() =>
            Run(null, "devices").Split('\n').Skip(1)
                .Select(line => line.Trim().Split('\t'))
                .Where(parts => parts.Length == 2 && parts[1] == "device")
                .Select(parts => parts[0])
                .ToList();
    }
}
