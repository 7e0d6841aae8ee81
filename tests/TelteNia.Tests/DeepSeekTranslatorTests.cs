using System.Net;
using System.Net.Sockets;
using DeepSeekStub;
using Xunit;

namespace TelteNia.Tests;

public class DeepSeekTranslatorTests : TempHome
{
    private readonly int port = FreePort();

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private HttpListener StartStandIn(string key) => DeepSeekStubServer.Start($"http://127.0.0.1:{port}/", key);

    private void PointSettingsAtStandIn(string key) => Settings.SaveSettings(new Settings
    {
        ApiEndpoint = $"http://127.0.0.1:{port}/chat/completions",
        UserApiKey = key
    });

    [Fact]
    public async Task TextComesBackAsTheStandInsAnswer()
    {
        using var standIn = StartStandIn("KEY");
        PointSettingsAtStandIn("KEY");

        var result = await new DeepSeekTranslator().TranslateAsync("Good morning", "英文", "中文");

        Assert.Equal("[DeepSeek stand-in] Good morning", result);
    }

    [Fact]
    public async Task ARefusedKeyThrowsAnApiError()
    {
        using var standIn = StartStandIn("KEY");
        PointSettingsAtStandIn("WRONG");

        var error = await Assert.ThrowsAsync<Exception>(() => new DeepSeekTranslator().TranslateAsync("Hi", "自动检测", "中文"));

        Assert.Contains("API", error.Message);
        Assert.Contains("401", error.Message);
    }

    [Fact]
    public async Task NothingListeningThrowsANetworkError()
    {
        PointSettingsAtStandIn("KEY");

        var error = await Assert.ThrowsAsync<Exception>(() => new DeepSeekTranslator().TranslateAsync("Hi", "英文", "中文"));

        Assert.Contains("网络", error.Message);
    }
}
