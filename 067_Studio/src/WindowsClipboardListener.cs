using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Studio
{
	/// <summary>Tells when the contents of the system clipboard change.</summary>
	public interface IClipboardListener
	{
		event EventHandler ClipboardUpdated;
	}

	/// <summary>
	/// Registers the window as a clipboard format listener and raises ClipboardUpdated on each
	/// WM_CLIPBOARDUPDATE it receives (hooked once the window has a handle).
	/// </summary>
	public sealed class WindowsClipboardListener : IClipboardListener
	{
		private const int WM_CLIPBOARDUPDATE = 0x031D;

		public WindowsClipboardListener(Window window)
		{
			if (window is null)
				return;

			if (new WindowInteropHelper(window).Handle != IntPtr.Zero)
				Hook(window);
			else
				window.SourceInitialized += (_, _) => Hook(window);
		}

		public event EventHandler ClipboardUpdated;

		private void Hook(Window window)
		{
			var source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
			source.AddHook(WndProc);
			AddClipboardFormatListener(source.Handle);
			window.Closed += (_, _) => RemoveClipboardFormatListener(source.Handle);
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_CLIPBOARDUPDATE)
				ClipboardUpdated?.Invoke(this, EventArgs.Empty);
			return IntPtr.Zero;
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool AddClipboardFormatListener(IntPtr hwnd);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool RemoveClipboardFormatListener(IntPtr hwnd);
	}
}
