using System.Diagnostics;
using System.Runtime.Versioning;
using System.ServiceProcess;

namespace ObsaNex.ServiceControl;

/// <summary>Finds and creates services of the service control manager.</summary>
public interface IServiceControl : IDisposable
{
    IService? FindService(string name);

    IService CreateService(string name, string displayName, string executablePath, string[] arguments);
}

/// <summary>One installed service.</summary>
public interface IService : IDisposable
{
    bool IsRunning { get; }

    void Start();

    void Stop();

    void Delete();
}

/// <summary>Windows services through ServiceController; creating and deleting go through sc.exe.</summary>
[SupportedOSPlatform("windows")]
public sealed class WindowsServiceControl : IServiceControl
{
    private static readonly TimeSpan StatusTimeout = TimeSpan.FromSeconds(30);

    public IService? FindService(string name)
    {
        var controller = ServiceController.GetServices().FirstOrDefault(s => string.Equals(s.ServiceName, name, StringComparison.OrdinalIgnoreCase));
        return controller is null ? null : new WindowsService(controller);
    }

    public IService CreateService(string name, string displayName, string executablePath, string[] arguments)
    {
        // sc.exe takes the whole command line as binPath; arguments with spaces are quoted.
        var binPath = string.Join(" ", new[] { executablePath }.Concat(arguments).Select(a => a.Contains(' ') ? $"\"{a}\"" : a));
        RunSc("create", name, "binPath=", binPath, "DisplayName=", displayName, "start=", "auto");
        return FindService(name) ?? throw new InvalidOperationException($"Service {name} was not created.");
    }

    public void Dispose()
    {
    }

    internal static void RunSc(params string[] arguments)
    {
        var startInfo = new ProcessStartInfo("sc.exe") { UseShellExecute = false, RedirectStandardOutput = true };
        foreach (var argument in arguments)
            startInfo.ArgumentList.Add(argument);
        using var process = Process.Start(startInfo)!;
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new InvalidOperationException($"sc.exe {arguments[0]} failed ({process.ExitCode}): {output}");
    }

    private sealed class WindowsService : IService
    {
        private readonly ServiceController _controller;

        public WindowsService(ServiceController controller) => _controller = controller;

        public bool IsRunning
        {
            get
            {
                _controller.Refresh();
                return _controller.Status == ServiceControllerStatus.Running;
            }
        }

        public void Start()
        {
            _controller.Start();
            _controller.WaitForStatus(ServiceControllerStatus.Running, StatusTimeout);
        }

        public void Stop()
        {
            _controller.Stop();
            _controller.WaitForStatus(ServiceControllerStatus.Stopped, StatusTimeout);
        }

        public void Delete() => RunSc("delete", _controller.ServiceName);

        public void Dispose() => _controller.Dispose();
    }
}
