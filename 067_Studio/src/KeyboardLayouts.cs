using System;
using System.Globalization;
using System.Reactive.Linq;
using System.Runtime.InteropServices;

namespace KeyboardLayouts
{
	/// <summary>
	/// Watches the keyboard layout the user types with (App registers the Windows one; the project screen
	/// subscribes to it while open, see ProjectScreenViewModel.SubscribeKeyboardLayoutUpdates).
	/// </summary>
	public interface IKeyboardLayoutsWorker
	{
		/// <summary>The current layout's culture on subscribe, then each time the layout changes.</summary>
		IObservable<CultureInfo> CurrentLayout { get; }
	}

	/// <summary>
	/// Reads the layout of the foreground window's thread (the one keystrokes go to) twice a second.
	/// </summary>
	public sealed class WindowsKeyboardLayoutsWorker : IKeyboardLayoutsWorker
	{
		private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);

		public IObservable<CultureInfo> CurrentLayout { get; } =
			Observable.Timer(TimeSpan.Zero, PollInterval)
				.Select(_ => GetForegroundLayoutLanguage())
				.Where(language => language != 0) // no foreground window
				.DistinctUntilChanged()
				.Select(CultureInfo.GetCultureInfo)
				.Publish()
				.RefCount();

		/// <summary>The low word of the HKL is the layout's language identifier.</summary>
		private static int GetForegroundLayoutLanguage() =>
			(int)(GetKeyboardLayout(GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero)).ToInt64() & 0xFFFF);

		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll")]
		private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId);

		[DllImport("user32.dll")]
		private static extern IntPtr GetKeyboardLayout(uint threadId);
	}
}
