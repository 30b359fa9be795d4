using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Core.APIInteract;
using Xunit;

namespace Core.Tests;

public sealed class LicenceServerFixture : IDisposable
{
    private readonly Process server;

    public LicenceServerFixture()
    {
        server = Process.Start("python3", [Path.Combine(TestConfig.Root, "stubs", "licence-server", "server.py"), TestConfig.LicencePort.ToString()]);
        for (int i = 0; ; i++)
        {
            try { using var client = new TcpClient("127.0.0.1", TestConfig.LicencePort); return; }
            catch (SocketException) when (i < 100) { Thread.Sleep(100); }
        }
    }

    public void Dispose()
    {
        server.Kill();
        server.Dispose();
    }
}

public class LicenceTests : IClassFixture<LicenceServerFixture>
{
    [Fact]
    public async Task StandInRefusesTheKey()
    {
        var (success, code, _, _) = await new LoginWithAPI().CheckLicence("ANY-KEY", "runtime");
        Assert.False(success);
        Assert.Equal("SMAPLV04_N", code);
    }

    [Fact]
    public async Task UnreachableServerFailsWithoutException()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var api = new LoginWithAPI($"http://127.0.0.1:{port}/");
        Assert.Equal((false, "No data returned from the API", "", 0), await api.CheckLicence("ANY-KEY", "runtime"));
        api.CheckOutLogin();
    }
}
