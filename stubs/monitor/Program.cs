// Stand-in for the separate screen-mirroring program that "Mirror all" starts (Assets/monitor/app.exe).
// It mirrors no screens: it runs `adb devices` (adb from PATH) and opens one window titled
// "Multi monitor" that lists the serial of each device adb gave, one a line.
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

static class Program
{
    [STAThread]
    static void Main()
    {
        var adb = Process.Start(new ProcessStartInfo("adb", "devices")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            CreateNoWindow = true
        });
        string output = adb.StandardOutput.ReadToEnd();
        adb.WaitForExit();

        var serials = output.Split('\n').Skip(1)
            .Select(line => line.Split('\t'))
            .Where(words => words.Length > 1)
            .Select(words => words[0].Trim());

        var list = new Label { Text = string.Join(Environment.NewLine, serials), Dock = DockStyle.Fill };
        var window = new Form { Text = "Multi monitor" };
        window.Controls.Add(list);
        Application.Run(window);
    }
}
