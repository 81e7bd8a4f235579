using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Agent.Hosting;
using Agent.Hosting.Options;
using Agent.Hosting.Processes;
using Agent.Hosting.UserSessions;
using Agent.Rdp;
using AgentHostService.UserSessions;
using Microsoft.Extensions.Options;

namespace AgentHostService;

/// <summary>
/// Windows agents: the agent program runs in the user's session under the session's token
/// (the service runs as LocalSystem) with `connect -u MASTER -a AGENT`.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class AgentProcessService : IAgentProcessService
{
    private const uint CreateUnicodeEnvironment = 0x00000400;
    private readonly IOptions<AgentProcessOptions> _options;
    private readonly ISessionService _sessionService;

    public AgentProcessService(IOptions<AgentProcessOptions> options, ISessionService sessionService)
    {
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));
    }

    private string ExecutablePath => _options.Value.ExecutablePath
        ?? throw new InvalidOperationException("No agent executable is configured (AgentProcess:ExecutablePath, --agent-path).");

    public IAgent StartAgent(IUserSession session, AgentCredentials agentCredentials)
    {
        if (session is not CassiaUserSession { SessionId: var sessionId })
            throw new ArgumentException("Not a Terminal Services session.", nameof(session));

        var path = ExecutablePath;
        var commandLine = $"\"{path}\" connect -u \"{agentCredentials.Uri}\" -a \"{agentCredentials.AgentId}\"";
        if (!WTSQueryUserToken(sessionId, out var token))
            throw new System.ComponentModel.Win32Exception();
        var environment = IntPtr.Zero;
        try
        {
            CreateEnvironmentBlock(out environment, token, false);
            var startup = new StartupInfo { cb = Marshal.SizeOf<StartupInfo>(), lpDesktop = @"winsta0\default" };
            if (!CreateProcessAsUserW(token, null, commandLine, IntPtr.Zero, IntPtr.Zero, false, CreateUnicodeEnvironment,
                    environment, Path.GetDirectoryName(path), ref startup, out var info))
                throw new System.ComponentModel.Win32Exception();
            CloseHandle(info.hThread);
            CloseHandle(info.hProcess);
            return new AgentProcess(session.UserName, Process.GetProcessById(info.dwProcessId));
        }
        finally
        {
            if (environment != IntPtr.Zero)
                DestroyEnvironmentBlock(environment);
            CloseHandle(token);
        }
    }

    /// <summary>Running agent programs, each owned by the user of its session.</summary>
    public IAgent[] GetAgents()
    {
        var sessions = _sessionService.GetSessionsAsync().Result.OfType<CassiaUserSession>().ToDictionary(s => s.SessionId);
        return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ExecutablePath))
            .Where(p => sessions.ContainsKey(p.SessionId))
            .Select(p => (IAgent)new AgentProcess(sessions[p.SessionId].UserName, p))
            .ToArray();
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct StartupInfo
    {
        public int cb;
        public string? lpReserved, lpDesktop, lpTitle;
        public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
        public short wShowWindow, cbReserved2;
        public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct ProcessInformation
    {
        public IntPtr hProcess, hThread;
        public int dwProcessId, dwThreadId;
    }

    [DllImport("wtsapi32.dll", SetLastError = true)]
    private static extern bool WTSQueryUserToken(int sessionId, out IntPtr token);

    [DllImport("userenv.dll", SetLastError = true)]
    private static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

    [DllImport("userenv.dll")]
    private static extern bool DestroyEnvironmentBlock(IntPtr environment);

    [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool CreateProcessAsUserW(IntPtr token, string? applicationName, string commandLine, IntPtr processAttributes,
        IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment, string? currentDirectory,
        ref StartupInfo startupInfo, out ProcessInformation processInformation);

    [DllImport("kernel32.dll")]
    private static extern bool CloseHandle(IntPtr handle);
}
