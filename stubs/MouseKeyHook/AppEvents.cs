// Stands in for MouseKeyHook's Hook.AppEvents(): the input of the current application only (the global hooks,
// passed on while one of this process's windows is in the foreground).
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook
{
    public static partial class Hook
    {
        public static IKeyboardMouseEvents AppEvents() => new AppHooks();
    }

    internal sealed class AppHooks : IKeyboardMouseEvents
    {
        private readonly GlobalHooks _hooks = new();

        [DllImport("user32.dll")] private static extern nint GetForegroundWindow();
        [DllImport("user32.dll")] private static extern uint GetWindowThreadProcessId(nint hWnd, out uint processId);

        public AppHooks()
        {
            _hooks.KeyDown += (s, e) => { if (IsAppActive()) KeyDown?.Invoke(s, e); };
            _hooks.MouseMove += (s, e) => { if (IsAppActive()) MouseMove?.Invoke(s, e); };
            _hooks.MouseDownExt += (s, e) => { if (IsAppActive()) MouseDownExt?.Invoke(s, e); };
            _hooks.MouseWheelExt += (s, e) => { if (IsAppActive()) MouseWheelExt?.Invoke(s, e); };
        }

        public event KeyEventHandler KeyDown;
        public event MouseEventHandler MouseMove;
        public event EventHandler<MouseEventExtArgs> MouseDownExt;
        public event EventHandler<MouseEventExtArgs> MouseWheelExt;

        private static bool IsAppActive()
        {
            GetWindowThreadProcessId(GetForegroundWindow(), out var processId);
            return processId == (uint)Environment.ProcessId;
        }

        public void Dispose() => _hooks.Dispose();
    }
}
