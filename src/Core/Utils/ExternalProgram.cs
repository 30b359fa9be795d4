/*
 * Starts a program with each argument passed separately and collects its raw standard output
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Core.Utils
{
    // Runs a program (adb, tesseract) and returns what it prints; a non-zero exit throws with its error text.
    internal static class ExternalProgram
    {
        public static byte[] Run(string fileName, IEnumerable<string> args)
        {
            var start = new ProcessStartInfo(fileName, args)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true,
            };
            using var process = Process.Start(start);
            // Standard error is drained at the same time as output is copied, so a child that
            // fills either pipe cannot stall both sides.
            var error = process.StandardError.ReadToEndAsync();
            var output = new MemoryStream();
            process.StandardOutput.BaseStream.CopyTo(output);
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new InvalidOperationException($"{Path.GetFileName(fileName)} {string.Join(" ", args)} failed: {error.Result.Trim()}");
            // Output is returned as bytes so callers can decode it as text or as images such as
            // screen captures.
            return output.ToArray();
        }
    }
}
