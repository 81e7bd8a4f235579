using System;
using System.Reactive.Disposables;
using Splat;
using Studio.Assistive;

namespace Studio.Views.ProjectScreen
{
	internal static class ScriptDocumentViewExtensions
	{
		/// <summary>Restores the script's expanded steps when the view shows it and keeps them when it goes.</summary>
		public static IDisposable BindVisualStateManager(this ScriptDocumentView view)
		{
			var manager = Locator.Current.GetService<IScriptVisualStateManager>();
			if (manager == null || view.ViewModel is not { } document)
				return Disposable.Empty;
			manager.Restore(document);
			return Disposable.Create(() => manager.Capture(document));
		}
	}
}
