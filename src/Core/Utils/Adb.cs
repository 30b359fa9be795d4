using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Core.Utils
{
    public static class Adb
    {
        public static string Run(string serial, params string[] args) => Encoding.UTF8.GetString(RunBytes(serial, args));

        public static byte[] RunBytes(string serial, params string[] args)
        {
            var start = new ProcessStartInfo(ConfigurationManager.AppSettings["AdbPath"])
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            if (serial != null)
            {
                start.ArgumentList.Add("-s");
                start.ArgumentList.Add(serial);
            }
            foreach (var arg in args) start.ArgumentList.Add(arg);

            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            var output = new MemoryStream();
            process.StandardOutput.BaseStream.CopyTo(output);
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new InvalidOperationException($"adb {string.Join(" ", args)} failed: {error.Result.Trim()}");
            return output.ToArray();
        }

        public static List<string> Devices() =>
            Run(null, "devices").Split('\n').Skip(1)
                .Select(line => line.Trim().Split('\t'))
                .Where(parts => parts.Length == 2 && parts[1] == "device")
                .Select(parts => parts[0])
                .ToList();
    }
}
