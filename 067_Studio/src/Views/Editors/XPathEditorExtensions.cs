using System.Drawing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using Recorder.UIElementTracking;
using VisualProvider;

// Helpers the XPath editor and the method-info popup call, under the namespaces their files import.
namespace Core.Extensions
{
	public static class ObservableBranchExtensions
	{
		/// <summary>Follows ifTrue's or ifFalse's observable for each value (the previous one is dropped, as Switch).</summary>
		public static IObservable<TResult> Branch<TSource, TResult>(this IObservable<TSource> source, Func<TSource, bool> predicate,
			Func<TSource, IObservable<TResult>> ifTrue, Func<TSource, IObservable<TResult>> ifFalse) =>
			source.Select(value => predicate(value) ? ifTrue(value) : ifFalse(value)).Switch();
	}
}

namespace Recorder.Extensions
{
	public static class IntExtensions
	{
		/// <summary>The value kept within [min, max) (min when the range is empty): an index into max items.</summary>
		public static int Clip(this int value, int min, int max) => Math.Max(min, Math.Min(value, max - 1));
	}
}

namespace Recorder.ActivitySources.Recognition
{
	public static class VisualElementBoundsExtensions
	{
		/// <summary>The bounds of an element whose provider reports them in physical (DPI-aware) pixels already.</summary>
		public static Rectangle GetDpiAwareRectangle(this IDpiAwareVisualElementBounds bounds) => bounds.GetRectangle();
	}
}

namespace Recorder.Elements.Controllers
{
	public static class VisualElementControllerExtensions
	{
		/// <summary>The text of the element's property of that name (null when it has none).</summary>
		public static string? GetProperty(this IVisualElement element, string name) =>
			element.GetType().GetProperty(name)?.GetValue(element)?.ToString();

		/// <summary>Highlights an element that has no bounds of its own by its nearest parent that has them.</summary>
		public static void Highlight(this IVisualElement element, TimeSpan duration)
		{
			var rectangle = element.EnumerateParents().OfType<IVisualElementBounds>().Select(b => b.GetRectangle()).FirstOrDefault(r => !r.IsEmpty);
			if (rectangle.IsEmpty)
				return;
			_ = Task.Run(async () =>
			{
				using var highlighter = new ElementHighlighter();
				highlighter.Resume();
				highlighter.Show(rectangle, element.GetProperty("ControlType") ?? "*", (int)duration.TotalMilliseconds);
				await Task.Delay(duration);
				highlighter.Pause();
			});
		}
	}
}

namespace UI.Core.Extensions
{
	public static class WindowHierarchyExtensions
	{
		/// <summary>Hides the window, its owners and the given windows; disposing shows again those that were visible.</summary>
		public static IDisposable HideHierarchy(this Window window, IEnumerable<Window?> others)
		{
			var windows = new List<Window>();
			for (var current = window; current != null; current = current.Owner)
				windows.Add(current);
			windows.AddRange(others.Where(w => w != null && !windows.Contains(w))!);
			var hidden = windows.Where(w => w.IsVisible).ToList();
			hidden.ForEach(w => w.Hide());
			return Disposable.Create(() => window.Dispatcher.Invoke(() => hidden.ForEach(w => w.Show())));
		}
	}
}
