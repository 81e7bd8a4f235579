using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Activities.Desktop.Core;
using Rectangle = System.Drawing.Rectangle;

namespace Recorder.UIElementTracking
{
	/// <summary>
	/// Draws a red frame with a caption round a screen rectangle (in device pixels) in a topmost,
	/// click-through window for the given time. Callable from any thread: the work runs on the
	/// application's dispatcher. While paused, Show draws nothing.
	/// </summary>
	public sealed class ElementHighlighter : IHighliter, IDisposable
	{
		private readonly Dispatcher _dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
		private Window _frame;
		private TextBlock _caption;
		private DispatcherTimer _hideTimer;
		private bool _paused;

		public void Pause() => Run(() =>
		{
			_paused = true;
			_hideTimer?.Stop();
			_frame?.Hide();
		});

		public void Resume() => Run(() => _paused = false);

		public void Show(Rectangle rectangle, string text, int milliseconds) => Run(() =>
		{
			if (_paused)
				return;

			_frame ??= CreateFrame();
			var dpi = VisualTreeHelper.GetDpi(_frame);
			_frame.Left = rectangle.X / dpi.DpiScaleX;
			_frame.Top = rectangle.Y / dpi.DpiScaleY;
			_frame.Width = Math.Max(rectangle.Width / dpi.DpiScaleX, 1);
			_frame.Height = Math.Max(rectangle.Height / dpi.DpiScaleY, 1);
			_caption.Text = text;
			_caption.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
			_frame.Show();

			_hideTimer?.Stop();
			_hideTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(Math.Max(milliseconds, 0)), DispatcherPriority.Normal,
				(_, _) =>
				{
					_hideTimer.Stop();
					_frame?.Hide();
				}, _dispatcher);
			_hideTimer.Start();
		});

		public void Dispose() => Run(() =>
		{
			_hideTimer?.Stop();
			_frame?.Close();
			_frame = null;
		});

		private Window CreateFrame()
		{
			_caption = new TextBlock
			{
				Background = Brushes.Red,
				Foreground = Brushes.White,
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Top,
			};

			return new Window
			{
				WindowStyle = WindowStyle.None,
				AllowsTransparency = true,
				Background = Brushes.Transparent,
				Topmost = true,
				ShowInTaskbar = false,
				ShowActivated = false,
				IsHitTestVisible = false,
				ResizeMode = ResizeMode.NoResize,
				Content = new Border { BorderBrush = Brushes.Red, BorderThickness = new Thickness(2), Child = _caption },
			};
		}

		private void Run(Action action)
		{
			if (_dispatcher.CheckAccess())
				action();
			else
				_dispatcher.Invoke(action);
		}
	}
}
