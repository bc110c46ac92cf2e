global using Xunit;
using System.Net;
using System.Runtime.CompilerServices;

// LocalizationService is static global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TvWeatherClock.Tests;

internal static class TestEnvironment
{
    /// <summary>
    /// Runs before any test touches AppPaths, so settings, cache and logs land in a fresh folder.
    /// </summary>
    [ModuleInitializer]
    internal static void UseTemporaryHome()
    {
        var home = Path.Combine(Path.GetTempPath(), "TvWeatherClock.Tests", Guid.NewGuid().ToString("N"));
        // GetFolderPath gives "" for a folder that does not exist, which would put AppPaths in
        // the working directory.
        var config = Directory.CreateDirectory(Path.Combine(home, ".config")).FullName;
        Environment.SetEnvironmentVariable("HOME", home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
    }
}

/// <summary>
/// Answers every request with the given JSON and status, and records the requested URLs.
/// </summary>
internal sealed class FakeHttpHandler(string json) : HttpMessageHandler
{
    public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;
    public List<Uri> Requests { get; } = [];

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Requests.Add(request.RequestUri!);
        return Task.FromResult(new HttpResponseMessage(Status) { Content = new StringContent(json) });
    }
}
