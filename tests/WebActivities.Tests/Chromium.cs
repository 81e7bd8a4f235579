using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace WebActivities.Tests;

/// <summary>
/// Debian's Chromium as a user would have it for the robot: a "chromium" on PATH (the real binary,
/// headless unless asked, with the EVVIVIO extension and its own home), 059 installed and registered as that
/// home's native-messaging host, and a test page served on 127.0.0.1 (and localhost). Dispose ends the browsers
/// the wrapper started and the page server.
/// </summary>
public sealed class Chromium : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("web15-").FullName;
    private readonly HttpListener _pages = new();

    /// <summary>
    /// 059 serves its pipe in its temp folder (inherited from Chromium, from this process), so a
    /// private TMPDIR keeps these browsers apart from any other Chromium of this user. Set once:
    /// .NET reads the pipe folder a single time per process.
    /// </summary>
    private static readonly string PipeFolder = SetPipeFolder();

    private static string SetPipeFolder()
    {
        var folder = Directory.CreateTempSubdirectory("web15-pipes-").FullName;
        Environment.SetEnvironmentVariable("TMPDIR", folder);
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(folder, true);
        return folder;
    }

    public string Url { get; }

    /// <param name="headless">False shows the window on the X display, for the robot's real mouse.</param>
    public Chromium(string page, bool headless = true)
    {
        var home = Directory.CreateDirectory(Path.Combine(_dir, "home")).FullName;
        Directory.CreateDirectory(PipeFolder);
        var extension = Path.Combine(AppContext.BaseDirectory, "extension");
        var host = InstallHost();
        Run(host, home, "--register", ExtensionId(extension));

        var bin = Directory.CreateDirectory(Path.Combine(_dir, "bin")).FullName;
        var wrapper = Path.Combine(bin, "chromium");
        File.WriteAllText(wrapper, $"""
            #!/bin/sh
            echo $$ >> '{_dir}/pids'
            export HOME='{home}'
            exec /usr/lib/chromium/chromium --no-sandbox {(headless ? "--headless=new " : "")}--disable-gpu --no-first-run --no-default-browser-check --disable-background-networking --disable-component-update --disable-sync --user-data-dir='{home}/.config/chromium' --load-extension='{extension}' "$@"
            """);
        File.SetUnixFileMode(wrapper, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH") ?? "";
        if (!path.StartsWith(bin)) Environment.SetEnvironmentVariable("PATH", bin + ":" + path);

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}/";
        _pages.Prefixes.Add(Url);
        _pages.Prefixes.Add($"http://localhost:{port}/");
        _pages.Start();
        _ = Task.Run(async () =>
        {
            while (_pages.IsListening)
            {
                var context = await _pages.GetContextAsync();
                var body = Encoding.UTF8.GetBytes(page);
                context.Response.ContentType = "text/html; charset=utf-8";
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
    }

    public void Dispose()
    {
        var pids = Path.Combine(_dir, "pids");
        foreach (var pid in File.Exists(pids) ? File.ReadAllLines(pids) : Array.Empty<string>())
        {
            try
            {
                using var process = Process.GetProcessById(int.Parse(pid));
                process.Kill(entireProcessTree: true);
                process.WaitForExit(5000);
            }
            catch (ArgumentException)
            {
                // Already ended.
            }
        }
        _pages.Close();
        try
        {
            Directory.Delete(_dir, true);
        }
        catch (IOException)
        {
            // Chromium may still be writing its profile.
        }
    }

    /// <summary>
    /// 059 picks its browser from its folder's name: its own files copied to .../chrome, the
    /// libraries linked.
    /// </summary>
    private string InstallHost()
    {
        var dir = Directory.CreateDirectory(Path.Combine(_dir, "chrome")).FullName;
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory))
        {
            var target = Path.Combine(dir, Path.GetFileName(file));
            if (Path.GetFileName(file).StartsWith("ChromeMessagingHost")) File.Copy(file, target);
            else File.CreateSymbolicLink(target, file);
        }
        return Path.Combine(dir, "ChromeMessagingHost");
    }

    /// <summary>
    /// Chromium's id of an unpacked extension with a "key": the first 32 hex digits of the key's
    /// SHA-256, written with the letters a-p.
    /// </summary>
    private static string ExtensionId(string extension)
    {
        using var manifest = JsonDocument.Parse(File.ReadAllText(Path.Combine(extension, "manifest.json")));
        var hash = SHA256.HashData(Convert.FromBase64String(manifest.RootElement.GetProperty("key").GetString()!));
        return string.Concat(Convert.ToHexString(hash, 0, 16).ToLowerInvariant().Select(c => (char)('a' + Convert.ToInt32(c.ToString(), 16))));
    }

    private static void Run(string exe, string home, params string[] args)
    {
        var info = new ProcessStartInfo(exe) { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var arg in args) info.ArgumentList.Add(arg);
        info.Environment["HOME"] = home;
        using var process = Process.Start(info)!;
        var output = process.StandardOutput.ReadToEndAsync();
        var errors = process.StandardError.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0) throw new InvalidOperationException($"{exe} {string.Join(' ', args)}: {output.Result}{errors}");
    }
}
