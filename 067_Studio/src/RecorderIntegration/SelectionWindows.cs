using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Studio.LocalizationUI;
using VALVINOR.Enums;
using VALVINOR.XPath;
using VisualProvider;

namespace Recorder.SelectionWindows
{
	/// <summary>
	/// A small topmost window with a cancel button, shown while a visual provider lets the user pick on screen.
	/// Cancelling (the button, closing the window or the token) ends the pick with TaskCanceledException.
	/// </summary>
	public class VisualProviderSelectionWindow : Window
	{
		private readonly IVisualProvider _provider;
		private readonly CancellationTokenSource _cancel = new();

		public VisualProviderSelectionWindow(IVisualProvider provider)
		{
			_provider = provider;
			Topmost = true;
			ShowActivated = false;
			WindowStyle = WindowStyle.ToolWindow;
			SizeToContent = SizeToContent.WidthAndHeight;
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
			var cancelButton = new Button { Content = UIElements.Masters_ScrapingDataMaster_CancelButton, Margin = new Thickness(10) };
			cancelButton.Click += (_, _) => _cancel.Cancel();
			Content = cancelButton;
			Closed += (_, _) => _cancel.Cancel();
		}

		public Task<VisualElementData> SelectElementAsync(ElementSelectorOptions options = ElementSelectorOptions.None,
			CancellationToken cancellationToken = default) =>
			WhileShownAsync(token => PickAsync(options, token), cancellationToken);

		/// <summary>
		/// Two elements of one kind picked in turn give the locator of all such elements (the first element's
		/// locator widened by the second's); null when a pick gives nothing.
		/// </summary>
		public Task<IEnumerable<XPathSettings>> SelectStructElementAsync(CancellationToken cancellationToken = default) =>
			WhileShownAsync<IEnumerable<XPathSettings>>(async token =>
			{
				var first = await PickAsync(ElementSelectorOptions.None, token);
				var second = first == null ? null : await PickAsync(ElementSelectorOptions.None, token);
				if (second == null)
					return null;

				var settings = _provider.ConvertElementDataToXPath(first);
				settings.ReconfigureByXPath(_provider.ConvertElementDataToXPath(second).XPath, false);
				return new[] { settings };
			}, cancellationToken);

		private async Task<VisualElementData> PickAsync(ElementSelectorOptions options, CancellationToken token)
		{
			var data = await _provider.SelectElementAsync(options, token);
			token.ThrowIfCancellationRequested();
			return data;
		}

		private async Task<T> WhileShownAsync<T>(Func<CancellationToken, Task<T>> pick, CancellationToken cancellationToken)
		{
			using var cancel = CancellationTokenSource.CreateLinkedTokenSource(_cancel.Token, cancellationToken);
			Show();
			try
			{
				return await pick(cancel.Token);
			}
			catch (OperationCanceledException e) when (e is not TaskCanceledException)
			{
				throw new TaskCanceledException(e.Message, e);
			}
			finally
			{
				Close();
			}
		}
	}

	/// <summary>
	/// A see-through window over the whole virtual screen: the user drags a rectangle (Esc cancels).
	/// </summary>
	public class RegionPickerWindow : Window
	{
		private readonly Canvas _canvas = new() { Background = new SolidColorBrush(Color.FromArgb(40, 0, 0, 0)) };
		private readonly Rectangle _frame = new() { Stroke = Brushes.Red, StrokeThickness = 2, Visibility = Visibility.Collapsed };
		private Point _start;
		private System.Drawing.Rectangle? _region;

		private RegionPickerWindow()
		{
			WindowStyle = WindowStyle.None;
			AllowsTransparency = true;
			Background = Brushes.Transparent;
			Topmost = true;
			Cursor = Cursors.Cross;
			Left = SystemParameters.VirtualScreenLeft;
			Top = SystemParameters.VirtualScreenTop;
			Width = SystemParameters.VirtualScreenWidth;
			Height = SystemParameters.VirtualScreenHeight;
			_canvas.Children.Add(_frame);
			Content = _canvas;
			KeyDown += (_, e) => { if (e.Key == Key.Escape) Close(); };
			MouseLeftButtonDown += (_, e) =>
			{
				_start = e.GetPosition(_canvas);
				_frame.Visibility = Visibility.Visible;
				CaptureMouse();
				Update(_start);
			};
			MouseMove += (_, e) => { if (IsMouseCaptured) Update(e.GetPosition(_canvas)); };
			MouseLeftButtonUp += (_, e) =>
			{
				ReleaseMouseCapture();
				var rect = new Rect(_start, e.GetPosition(_canvas));
				if (rect.Width > 0 && rect.Height > 0)
				{
					var topLeft = PointToScreen(rect.TopLeft);
					var bottomRight = PointToScreen(rect.BottomRight);
					_region = System.Drawing.Rectangle.FromLTRB((int)topLeft.X, (int)topLeft.Y, (int)bottomRight.X, (int)bottomRight.Y);
				}

				Close();
			};
		}

		/// <summary>The dragged region in screen pixels; null when cancelled.</summary>
		public static System.Drawing.Rectangle? PickRegion()
		{
			var window = new RegionPickerWindow();
			window.ShowDialog();
			return window._region;
		}

		private void Update(Point current)
		{
			var rect = new Rect(_start, current);
			Canvas.SetLeft(_frame, rect.Left);
			Canvas.SetTop(_frame, rect.Top);
			_frame.Width = rect.Width;
			_frame.Height = rect.Height;
		}
	}
}
