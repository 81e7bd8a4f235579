using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ObsaNex.Paths.Helpers;
using PluginInstaller.InstallableExtension;
using PluginInstaller.InstallableExtension.SeleniumExtensionProvider;
using PluginInstaller.ViewModels;
using Xunit;

namespace PluginInstaller.Tests;

/// <summary>
/// Needs Debian's chromium (the installed browser) and chromium-driver (the driver the mirror hands out). The browser is
/// put first on PATH without Debian's launcher script, whose /etc/chromium.d/dev-shm check writes to stderr on machines
/// with /dev/shm mounted twice, which WebDriverManager takes for a failed version query.
/// Drivers go to a temporary local-data folder (XDG_DATA_HOME); downloads go to a loopback mirror of the fixed
/// addresses (PLUGININSTALLER_DRIVER_MIRROR). Both are process-wide settings, so the tests share one class.
/// </summary>
public sealed class SeleniumDriverTests : IDisposable
{
    private const string Stable = "120.0.6099.109";
    private const string DebianDriver = "/usr/bin/chromedriver";
    private readonly string _dataHome = Directory.CreateTempSubdirectory("plugininstaller").FullName;
    private readonly string? _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    private readonly string? _oldPath = Environment.GetEnvironmentVariable("PATH");

    public SeleniumDriverTests()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        var bin = Directory.CreateDirectory(Path.Combine(_dataHome, "bin")).FullName;
        File.CreateSymbolicLink(Path.Combine(bin, "chromium"), "/usr/lib/chromium/chromium");
        Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + _oldPath);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
        Environment.SetEnvironmentVariable("PATH", _oldPath);
        Environment.SetEnvironmentVariable(DriverDownloadMirror.SettingName, null);
        Directory.Delete(_dataHome, true);
    }

    [Fact]
    public async Task Check_of_an_installed_driver_notifies_IsInstalled_and_enables_uninstall()
    {
        Directory.CreateDirectory(AppDirectories.PathToWebDriver);
        File.WriteAllText(Path.Combine(AppDirectories.PathToWebDriver, "chromedriver"), string.Empty);
        File.WriteAllText(Path.Combine(AppDirectories.PathToWebDriver, "chromedriver.txt"), Stable);
        var viewModel = new ExtensionViewModel(ExtensionTypes.SeleniumChrome);
        var changed = new List<string?>();
        viewModel.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        var canUninstall = false;
        using var _ = viewModel.UninstallExtensionCommand.CanExecute.Subscribe(x => canUninstall = x);

        await viewModel.CheckIsExtensionInstalledAsync();

        Assert.Equal(new[] { "IsInstalled", "ShortVersionDesc" }, changed);
        Assert.Equal(Stable, viewModel.ShortVersionDesc);
        Assert.True(canUninstall);
    }

    [Fact]
    public async Task Chrome_driver_installs_from_the_mirror_and_uninstalls()
    {
        using var mirror = new HttpListener();
        var port = FreePort();
        mirror.Prefixes.Add($"http://127.0.0.1:{port}/");
        mirror.Start();
        _ = ServeAsync(mirror);
        Environment.SetEnvironmentVariable(DriverDownloadMirror.SettingName, $"http://127.0.0.1:{port}");
        var provider = new SeleniumGoogleChromeExtensionProvider();

        var installed = await provider.TryInstallExtensionAsync();
        var check = await provider.IsExtensionInstalledAsync();

        Assert.True(installed.IsInstalled);
        Assert.StartsWith("ChromeDriver ", RunVersion(provider.GetExecutablePath()));
        Assert.True(check.IsInstalled);
        Assert.Equal(Stable, check.ShortVersionDesc);

        await provider.UninstallExtensionAsync();

        Assert.False((await provider.IsExtensionInstalledAsync()).IsInstalled);
        Assert.False(File.Exists(Path.ChangeExtension(provider.GetExecutablePath(), "txt")));
    }

    /// <summary>Answers with the paths of the real hosts: the stable version, the version feed and the driver zip.</summary>
    private static async Task ServeAsync(HttpListener listener)
    {
        while (listener.IsListening)
        {
            var context = await listener.GetContextAsync();
            var body = context.Request.Url!.AbsolutePath switch
            {
                "/chrome-for-testing/LATEST_RELEASE_STABLE" => Encoding.ASCII.GetBytes(Stable),
                "/chrome-for-testing/known-good-versions-with-downloads.json" => Encoding.UTF8.GetBytes(
                    $$$"""{"versions":[{"version":"{{{Stable}}}","downloads":{"chromedriver":[{"platform":"linux64","url":"https://storage.googleapis.com/chrome-for-testing-public/{{{Stable}}}/linux64/chromedriver-linux64.zip"}]}}]}"""),
                $"/chrome-for-testing-public/{Stable}/linux64/chromedriver-linux64.zip" => DriverZip(),
                _ => null,
            };
            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null)
            {
                await context.Response.OutputStream.WriteAsync(body);
            }

            context.Response.Close();
        }
    }

    private static byte[] DriverZip()
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        using (var entry = zip.CreateEntry("chromedriver-linux64/chromedriver").Open())
        {
            entry.Write(File.ReadAllBytes(DebianDriver));
        }

        return stream.ToArray();
    }

    private static string RunVersion(string driver)
    {
        using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(driver, "--version") { RedirectStandardOutput = true })!;
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    private static int FreePort()
    {
        using var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        return ((IPEndPoint)socket.LocalEndpoint).Port;
    }
}
