using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Core.Tests;

// Points Core's settings at this machine for the whole test run: the adb stand-in, tesseract,
// and a free loopback port for the licence server's stand-in.
internal static class TestConfig
{
    public static string Root { get; private set; }
    public static string Devices { get; private set; }
    public static int LicencePort { get; private set; }

    [ModuleInitializer]
    internal static void Init()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "SMAP_Developer_Ver2.sln"))) dir = dir.Parent;
        Root = dir.FullName;
        var work = Directory.CreateTempSubdirectory("smap-tests-").FullName;
        Devices = Directory.CreateDirectory(Path.Combine(work, "devices")).FullName;
        Environment.SetEnvironmentVariable("ADB_STUB_DEVICES", Devices);
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        LicencePort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var config = Path.Combine(work, "test.config");
        File.WriteAllText(config, $"""
            <?xml version="1.0" encoding="utf-8"?>
            <configuration>
              <appSettings>
                <add key="LicenceServerUrl" value="http://127.0.0.1:{LicencePort}/" />
                <add key="AdbPath" value="{Path.Combine(Root, "stubs", "adb", "adb")}" />
                <add key="TesseractPath" value="tesseract" />
              </appSettings>
            </configuration>
            """);
        AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", config);
    }
}
