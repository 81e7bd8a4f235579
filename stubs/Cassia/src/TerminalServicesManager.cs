// Stand-in for Cassia's ITerminalServicesManager/ITerminalServer/ITerminalServicesSession (the package is
// not served): lists the local machine's sessions through wtsapi32 (Windows only).
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Cassia
{
    public enum ConnectionState
    {
        Active, Connected, ConnectQuery, Shadowing, Disconnected, Idle, Listening, Reset, Down, Init
    }

    public interface ITerminalServicesSession
    {
        int SessionId { get; }
        string UserName { get; }
        string DomainName { get; }
        ConnectionState ConnectionState { get; }
    }

    public interface ITerminalServer : IDisposable
    {
        void Open();
        IList<ITerminalServicesSession> GetSessions();
    }

    public interface ITerminalServicesManager
    {
        ITerminalServer GetLocalServer();
    }

    [SupportedOSPlatform("windows")]
    public class TerminalServicesManager : ITerminalServicesManager
    {
        public ITerminalServer GetLocalServer() => new LocalServer();

        private sealed record Session(int SessionId, string UserName, string DomainName, ConnectionState ConnectionState) : ITerminalServicesSession;

        private sealed class LocalServer : ITerminalServer
        {
            private const int WTSUserName = 5;
            private const int WTSDomainName = 7;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            private struct WTS_SESSION_INFO
            {
                public int SessionId;
                public IntPtr WinStationName;
                public ConnectionState State;
            }

            [DllImport("wtsapi32.dll", SetLastError = true)]
            private static extern bool WTSEnumerateSessionsW(IntPtr server, int reserved, int version, out IntPtr sessions, out int count);

            [DllImport("wtsapi32.dll", SetLastError = true)]
            private static extern bool WTSQuerySessionInformationW(IntPtr server, int sessionId, int infoClass, out IntPtr buffer, out int bytes);

            [DllImport("wtsapi32.dll")]
            private static extern void WTSFreeMemory(IntPtr memory);

            // WTS_CURRENT_SERVER_HANDLE: the local server needs no opening.
            public void Open()
            {
            }

            public IList<ITerminalServicesSession> GetSessions()
            {
                if (!WTSEnumerateSessionsW(IntPtr.Zero, 0, 1, out var buffer, out var count))
                    throw new System.ComponentModel.Win32Exception();
                try
                {
                    var size = Marshal.SizeOf<WTS_SESSION_INFO>();
                    return Enumerable.Range(0, count)
                        .Select(i => Marshal.PtrToStructure<WTS_SESSION_INFO>(buffer + i * size))
                        .Select(s => (ITerminalServicesSession)new Session(s.SessionId, Query(s.SessionId, WTSUserName), Query(s.SessionId, WTSDomainName), s.State))
                        .ToList();
                }
                finally
                {
                    WTSFreeMemory(buffer);
                }
            }

            private static string Query(int sessionId, int infoClass)
            {
                if (!WTSQuerySessionInformationW(IntPtr.Zero, sessionId, infoClass, out var buffer, out _))
                    return string.Empty;
                try
                {
                    return Marshal.PtrToStringUni(buffer) ?? string.Empty;
                }
                finally
                {
                    WTSFreeMemory(buffer);
                }
            }

            public void Dispose()
            {
            }
        }
    }
}
