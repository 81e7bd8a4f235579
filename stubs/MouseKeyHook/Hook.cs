// Stands in for MouseKeyHook (Gma.System.MouseKeyHook): Hook.GlobalEvents() with the key-down, mouse-move,
// mouse-down and wheel events, on WH_KEYBOARD_LL / WH_MOUSE_LL hooks run on their own message-loop thread.
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook
{
    public interface IKeyboardMouseEvents : IDisposable
    {
        event KeyEventHandler KeyDown;
        event MouseEventHandler MouseMove;
        event EventHandler<MouseEventExtArgs> MouseDownExt;
        event EventHandler<MouseEventExtArgs> MouseWheelExt;
    }

    /// <summary>
    /// Mouse event whose Handled swallows the input before other applications see it.
    /// </summary>
    public class MouseEventExtArgs : MouseEventArgs
    {
        public MouseEventExtArgs(MouseButtons button, int clicks, Point point, int delta) : base(button, clicks, point.X, point.Y, delta) { }

        public bool Handled { get; set; }
    }

    public static partial class Hook
    {
        /// <summary>
        /// Input of every application on the desktop, until disposed.
        /// </summary>
        public static IKeyboardMouseEvents GlobalEvents() => new GlobalHooks();
    }

    internal sealed class GlobalHooks : IKeyboardMouseEvents
    {
        private const int WH_KEYBOARD_LL = 13, WH_MOUSE_LL = 14;
        private const int WM_QUIT = 0x12, WM_KEYDOWN = 0x100, WM_SYSKEYDOWN = 0x104, WM_MOUSEMOVE = 0x200,
            WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204, WM_MBUTTONDOWN = 0x207, WM_MOUSEWHEEL = 0x20A;

        private delegate nint HookProc(int nCode, nint wParam, nint lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct MSLLHOOKSTRUCT { public Point pt; public uint mouseData, flags, time; public nint dwExtraInfo; }

        [StructLayout(LayoutKind.Sequential)]
        private struct KBDLLHOOKSTRUCT { public uint vkCode, scanCode, flags, time; public nint dwExtraInfo; }

        [StructLayout(LayoutKind.Sequential)]
        private struct MSG { public nint hwnd; public uint message; public nint wParam, lParam; public uint time; public Point pt; }

        [DllImport("user32.dll", SetLastError = true)] private static extern nint SetWindowsHookEx(int idHook, HookProc lpfn, nint hMod, uint dwThreadId);
        [DllImport("user32.dll")] private static extern bool UnhookWindowsHookEx(nint hhk);
        [DllImport("user32.dll")] private static extern nint CallNextHookEx(nint hhk, int nCode, nint wParam, nint lParam);
        [DllImport("user32.dll")] private static extern int GetMessage(out MSG lpMsg, nint hWnd, uint wMsgFilterMin, uint wMsgFilterMax);
        [DllImport("user32.dll")] private static extern bool PostThreadMessage(uint idThread, uint msg, nint wParam, nint lParam);
        [DllImport("kernel32.dll")] private static extern uint GetCurrentThreadId();
        [DllImport("kernel32.dll")] private static extern nint GetModuleHandle(string lpModuleName);

        // Kept in fields so the collector does not free the callbacks user32 holds.
        private readonly HookProc _mouseProc, _keyboardProc;
        private readonly ManualResetEventSlim _started = new();
        private uint _threadId;

        public event KeyEventHandler KeyDown;
        public event MouseEventHandler MouseMove;
        public event EventHandler<MouseEventExtArgs> MouseDownExt;
        public event EventHandler<MouseEventExtArgs> MouseWheelExt;

        public GlobalHooks()
        {
            _mouseProc = OnMouse;
            _keyboardProc = OnKeyboard;
            new Thread(Run) { IsBackground = true, Name = "Global hooks" }.Start();
            _started.Wait();
        }

        private void Run()
        {
            _threadId = GetCurrentThreadId();
            var module = GetModuleHandle(null);
            var mouseHook = SetWindowsHookEx(WH_MOUSE_LL, _mouseProc, module, 0);
            var keyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, _keyboardProc, module, 0);
            _started.Set();
            while (GetMessage(out _, 0, 0, 0) > 0) { }
            UnhookWindowsHookEx(mouseHook);
            UnhookWindowsHookEx(keyboardHook);
        }

        private nint OnMouse(int nCode, nint wParam, nint lParam)
        {
            if (nCode >= 0)
            {
                var data = Marshal.PtrToStructure<MSLLHOOKSTRUCT>(lParam);
                MouseEventExtArgs args = null;
                switch ((int)wParam)
                {
                    case WM_MOUSEMOVE:
                        MouseMove?.Invoke(this, new MouseEventArgs(MouseButtons.None, 0, data.pt.X, data.pt.Y, 0));
                        break;
                    case WM_LBUTTONDOWN or WM_RBUTTONDOWN or WM_MBUTTONDOWN:
                        args = new MouseEventExtArgs((int)wParam switch { WM_LBUTTONDOWN => MouseButtons.Left, WM_RBUTTONDOWN => MouseButtons.Right, _ => MouseButtons.Middle }, 1, data.pt, 0);
                        MouseDownExt?.Invoke(this, args);
                        break;
                    case WM_MOUSEWHEEL:
                        args = new MouseEventExtArgs(MouseButtons.None, 0, data.pt, (short)(data.mouseData >> 16));
                        MouseWheelExt?.Invoke(this, args);
                        break;
                }
                if (args?.Handled == true) return 1;
            }
            return CallNextHookEx(0, nCode, wParam, lParam);
        }

        private nint OnKeyboard(int nCode, nint wParam, nint lParam)
        {
            if (nCode >= 0 && (int)wParam is WM_KEYDOWN or WM_SYSKEYDOWN)
            {
                var args = new KeyEventArgs((Keys)Marshal.PtrToStructure<KBDLLHOOKSTRUCT>(lParam).vkCode);
                KeyDown?.Invoke(this, args);
                if (args.Handled) return 1;
            }
            return CallNextHookEx(0, nCode, wParam, lParam);
        }

        public void Dispose() => PostThreadMessage(_threadId, WM_QUIT, 0, 0);
    }
}
