using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace ExampleApp.Tests;

/// <summary>
/// Starts the stand-in back end (which serves the example app) on 127.0.0.1 at a free port, and Debian's chromium
/// </summary>
public sealed class ExampleAppFixture : IAsyncLifetime
{
    private readonly Process _Backend = new();
    private readonly List<string> _Log = [];
    private IPlaywright? _Playwright;

    public IBrowser Browser { get; private set; } = default!;

    public string BaseUrl { get; private set; } = string.Empty;

    public async Task InitializeAsync()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        BaseUrl = $"http://127.0.0.1:{port}/";

        // tests/ExampleApp.Tests/bin/<configuration>/net10.0/
        var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
        var root = output.Parent!.Parent!.Parent!.Parent!.Parent!.FullName;
        var backend = Path.Combine(root, "stubs", "ExampleBackend");
        _Backend.StartInfo = new ProcessStartInfo("dotnet", [Path.Combine(backend, "bin", output.Parent.Name, "net10.0", "ExampleBackend.dll"), $"--Port={port}"])
        {
            WorkingDirectory = backend,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        var started = new TaskCompletionSource();
        _Backend.OutputDataReceived += (_, e) =>
        {
            if (e.Data is null)
                return;
            lock (_Log)
                _Log.Add(e.Data);
            if (e.Data.StartsWith("Example app: open"))
                started.TrySetResult();
        };
        _Backend.ErrorDataReceived += (_, e) => { };
        _Backend.Start();
        _Backend.BeginOutputReadLine();
        _Backend.BeginErrorReadLine();
        await started.Task.WaitAsync(TimeSpan.FromSeconds(60));

        Assertions.SetDefaultExpectTimeout(20_000);
        _Playwright = await Playwright.CreateAsync();
        Browser = await _Playwright.Chromium.LaunchAsync(new()
        {
            ExecutablePath = "/usr/bin/chromium",
            Args = ["--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run", "--disable-background-networking", "--disable-component-update", "--disable-sync"],
        });
    }

    /// <summary>
    /// A new page in a context of its own (its own cookies and storage), on the example app once it has started;
    /// prepare gives the context what it needs before the page opens (permissions, scripts)
    /// </summary>
    public async Task<IPage> NewPageAsync(string path = "", Func<IBrowserContext, Task>? prepare = null)
    {
        var context = await Browser.NewContextAsync(new() { BaseURL = BaseUrl, Locale = "fr-FR" });
        context.SetDefaultTimeout(20_000);
        if (prepare is not null)
            await prepare(context);
        var page = await context.NewPageAsync();
        await page.GotoAsync(path);
        await page.Locator("main h1").WaitForAsync();
        return page;
    }

    /// <summary>
    /// The last match of the pattern in the back end's log (where it writes the mails and SMS it would send)
    /// </summary>
    public async Task<Match> WaitForLogAsync(string pattern)
    {
        for (var i = 0; i < 100; i++)
        {
            lock (_Log)
            {
                var match = _Log.Select(l => Regex.Match(l, pattern)).LastOrDefault(m => m.Success);
                if (match is not null)
                    return match;
            }
            await Task.Delay(100);
        }
        throw new TimeoutException("Not in the back end's log: " + pattern);
    }

    public async Task DisposeAsync()
    {
        if (Browser is not null)
            await Browser.CloseAsync();
        _Playwright?.Dispose();
        _Backend.Kill(true);
        _Backend.Dispose();
    }
}

[CollectionDefinition(nameof(ExampleAppFixture))]
public class ExampleAppCollection : ICollectionFixture<ExampleAppFixture>;
