using System.Buffers.Binary;
using System.Diagnostics;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using StreamJsonRpc;
using Xunit;

namespace Messaging.Tests;

/// <summary>
/// Runs 059's executable as a browser does: from a folder named after the browser, with its own
/// HOME, stdin and stdout.
/// </summary>
public sealed class ChromeMessagingHostTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("msg059-").FullName;

    // The home must exist: an absent HOME makes the user-profile folder empty.
    private string Home => Directory.CreateDirectory(Path.Combine(_root, "home")).FullName;

    public void Dispose() => Directory.Delete(_root, true);

    [Theory]
    [InlineData("chrome", "--register", ".config/chromium/NativeMessagingHosts", "com.evvivio.chromemessaginghost", "allowed_origins", "chrome-extension://extid/")]
    [InlineData("firefox", "--ffregister", ".mozilla/native-messaging-hosts", "com.evvivio.firefoxmessaginghost", "allowed_extensions", "extid")]
    public void RegisterLinksTheManifestAndUnregisterRemovesIt(string browser, string flag, string folder, string hostName, string allowedKey, string allowed)
    {
        string exe = Install(browser);
        Assert.Equal(0, Run(exe, flag, "extid").ExitCode);

        var link = new FileInfo(Path.Combine(Home, folder, hostName + ".json"));
        Assert.Equal(Path.Combine(Path.GetDirectoryName(exe)!, hostName + ".json"), link.LinkTarget);
        var manifest = JObject.Parse(File.ReadAllText(link.FullName));
        Assert.Equal(exe, (string?)manifest["path"]);
        Assert.Equal("stdio", (string?)manifest["type"]);
        Assert.Equal(allowed, (string?)manifest[allowedKey]![0]);
        Assert.Single(manifest.Properties(), p => p.Name.StartsWith("allowed_"));

        Assert.Equal(0, Run(exe, "--unregister").ExitCode);
        link.Refresh();
        Assert.False(link.Exists || link.LinkTarget != null);
    }

    [Fact]
    public void RegisterFromAFolderNamedForNoBrowserFails()
    {
        var result = Run(Install("bin"), "--register", "extid");
        Assert.NotEqual(0, result.ExitCode);
        Assert.Contains("unknown browser", result.Error);
    }

    [Fact]
    public async Task RelaysARequestToTheExtensionOverStdioAndAnswersPingItself()
    {
        using var host = Start(Install("chrome"), "chrome-extension://extid/");
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        try
        {
            using var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            await pipe.ConnectAsync(cts.Token);
            using var rpc = JsonRpc.Attach(pipe);

            Assert.Equal("{message: 'pong'}", await rpc.InvokeWithCancellationAsync<string>("ExecuteFunctionAsync", ["{\"function\":\"ping\"}"], cts.Token));

            var call = rpc.InvokeWithCancellationAsync<string>("ExecuteFunctionAsync", ["{\"function\":\"getURL\",\"tabId\":3}"], cts.Token);
            // The extension's side of native messaging.
            var request = JObject.Parse(await ReadFrameAsync(host.StandardOutput.BaseStream, cts.Token));
            Assert.Equal("getURL", (string?)request["function"]);
            await WriteFrameAsync(host.StandardInput.BaseStream, "{\"message\":\"http://127.0.0.1/page\"}", cts.Token);

            Assert.Equal("{\"message\":\"http://127.0.0.1/page\"}", await call);
        }
        finally
        {
            host.Kill();
            await host.WaitForExitAsync();
        }
    }

    [Fact]
    public async Task ExitsWhenTheBrowserThatStartedItIsGone()
    {
        // The shell stands for the browser: it starts the host and exits a second later.
        using var browser = Start("/bin/sh", "-c", $"'{Install("chrome")}' x </dev/null >/dev/null 2>&1 & echo $!; sleep 1");
        using var host = Process.GetProcessById(int.Parse(browser.StandardOutput.ReadLine()!));
        try
        {
            await host.WaitForExitAsync(new CancellationTokenSource(TimeSpan.FromSeconds(15)).Token);
        }
        finally
        {
            if (!host.HasExited)
            {
                host.Kill();
            }
        }
    }

    [Fact]
    public async Task ChromiumWithTheExtensionAnswersThroughTheRegisteredHost()
    {
        // The extension's id comes from the "key" in its manifest.json.
        Assert.Equal(0, Run(Install("chrome"), "--register", "klgmmohfjcjjmlgnnoebmbggmnnbpoef").ExitCode);
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string page = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
        _ = ServePageAsync(listener, "<html><head><title>Test page</title></head><body><h1 id=\"h\">Hello robots</h1></body></html>");
        // Chromium reads the hosts' manifests under its user-data folder. Its TMPDIR, which the host
        // inherits, puts the host's pipe in a folder of this test's own.
        string tmp = Directory.CreateDirectory(Path.Combine(_root, "tmp")).FullName;
        var info = new ProcessStartInfo("/usr/lib/chromium/chromium") { RedirectStandardError = true, RedirectStandardOutput = true };
        foreach (string arg in new[] { "--headless=new", "--no-sandbox", "--no-first-run", "--disable-background-networking", "--disable-component-update",
            "--disable-sync", $"--user-data-dir={Path.Combine(Home, ".config", "chromium")}", $"--load-extension={Path.Combine(AppContext.BaseDirectory, "extension")}", page })
        {
            info.ArgumentList.Add(arg);
        }

        info.Environment["HOME"] = Home;
        info.Environment["TMPDIR"] = tmp;
        using var browser = Process.Start(info)!;
        // Chromium's output is drained so it never blocks on a full pipe.
        browser.BeginOutputReadLine();
        browser.BeginErrorReadLine();
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        try
        {
            using var pipe = new NamedPipeClientStream(".", Path.Combine(tmp, "CoreFxPipe_" + PipeName), PipeDirection.InOut, PipeOptions.Asynchronous);
            await pipe.ConnectAsync(cts.Token);
            using var rpc = JsonRpc.Attach(pipe);
            Task<string> Call(string function) => rpc.InvokeWithCancellationAsync<string>("ExecuteFunctionAsync", [function], cts.Token);

            var load = JObject.Parse(await Call("{\"function\":\"waitLoad\",\"tabId\":0,\"frameId\":0}"));
            Assert.Equal("complete", (string?)load["message"]!["response"]);
            Assert.Equal(page, (string?)JObject.Parse(await Call("{\"function\":\"getURL\",\"tabId\":0}"))["message"]!["url"]);
            var js = JObject.Parse(await Call("{\"function\":\"executeJSCode\",\"tabId\":0,\"frameId\":0,\"code\":\"function func(){ return document.title + ': ' + document.getElementById('h').textContent }; func();\"}"));
            Assert.Equal("Test page: Hello robots", (string?)js["message"]!["response"]!["text"]);
        }
        finally
        {
            browser.Kill(true);
            await browser.WaitForExitAsync();
            listener.Stop();
        }
    }

    private static string PipeName => "chromeMessagingPipe_" + Environment.UserName.Replace("\\", "_").Replace("-", "_").Replace(".", "_");

    /// <summary>
    /// Answers every request with the page, each connection on its own: Chromium also opens
    /// connections it sends nothing on.
    /// </summary>
    private static async Task ServePageAsync(TcpListener listener, string html)
    {
        byte[] body = Encoding.UTF8.GetBytes(html);
        byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(async () =>
            {
                using (client)
                {
                    var stream = client.GetStream();
                    await stream.ReadAsync(new byte[8192]);
                    await stream.WriteAsync(head);
                    await stream.WriteAsync(body);
                }
            });
        }
    }

    private static async Task<string> ReadFrameAsync(Stream stream, CancellationToken cancellationToken)
    {
        var length = new byte[4];
        await stream.ReadExactlyAsync(length, cancellationToken);
        var body = new byte[BinaryPrimitives.ReadInt32LittleEndian(length)];
        await stream.ReadExactlyAsync(body, cancellationToken);
        return Encoding.UTF8.GetString(body);
    }

    private static async Task WriteFrameAsync(Stream stream, string json, CancellationToken cancellationToken)
    {
        var body = Encoding.UTF8.GetBytes(json);
        var length = new byte[4];
        BinaryPrimitives.WriteInt32LittleEndian(length, body.Length);
        await stream.WriteAsync(length, cancellationToken);
        await stream.WriteAsync(body, cancellationToken);
        await stream.FlushAsync(cancellationToken);
    }

    /// <summary>
    /// The host picks its browser from its folder's name, so its files go to _root/browser: the
    /// executable and its own files copied, the libraries linked.
    /// </summary>
    private string Install(string browser)
    {
        string dir = Directory.CreateDirectory(Path.Combine(_root, browser)).FullName;
        foreach (string file in Directory.GetFiles(AppContext.BaseDirectory))
        {
            string target = Path.Combine(dir, Path.GetFileName(file));
            if (Path.GetFileName(file).StartsWith("ChromeMessagingHost"))
            {
                File.Copy(file, target);
            }
            else
            {
                File.CreateSymbolicLink(target, file);
            }
        }

        return Path.Combine(dir, "ChromeMessagingHost");
    }

    private Process Start(string exe, params string[] args)
    {
        var info = new ProcessStartInfo(exe)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = _root,
        };
        foreach (string arg in args)
        {
            info.ArgumentList.Add(arg);
        }

        info.Environment["HOME"] = Home;
        return Process.Start(info)!;
    }

    private (int ExitCode, string Error) Run(string exe, params string[] args)
    {
        using var process = Start(exe, args);
        string error = process.StandardError.ReadToEnd();
        Assert.True(process.WaitForExit(30000));
        return (process.ExitCode, error);
    }
}
