using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Studio.ViewModels.ProjectScreen;
using Studio.Views.ProjectScreen;

namespace Studio.Assistive
{
	/// <summary>The script document views open in the dock.</summary>
	public interface IScriptDocumentViewCollection : IReadOnlyCollection<ScriptDocumentView>
	{
		void Add(ScriptDocumentView view);

		void Remove(ScriptDocumentView view);
	}

	public class WpfScriptDocumentViewCollection : IScriptDocumentViewCollection
	{
		private readonly List<ScriptDocumentView> _views = new();

		public int Count => _views.Count;

		public void Add(ScriptDocumentView view) => _views.Add(view);

		public void Remove(ScriptDocumentView view) => _views.Remove(view);

		public IEnumerator<ScriptDocumentView> GetEnumerator() => _views.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>
	/// Keeps which steps of a script are expanded across reloads of its document (by script file and step id).
	/// </summary>
	public interface IScriptVisualStateManager
	{
		void Capture(ScriptDocumentViewModel document);

		/// <summary>Captures the state of every open script document view.</summary>
		void CaptureAll();

		void Restore(ScriptDocumentViewModel document);
	}

	public class WpfScriptVisualStateManager : IScriptVisualStateManager
	{
		private readonly IScriptDocumentViewCollection _views;
		private readonly ConcurrentDictionary<string, HashSet<string>> _expanded = new();

		public WpfScriptVisualStateManager(IScriptDocumentViewCollection views) => _views = views;

		public void Capture(ScriptDocumentViewModel document) =>
			_expanded[document.FilePath] = document.AllSteps().Where(s => s.IsExpanded).Select(s => s.Id).ToHashSet();

		public void CaptureAll()
		{
			foreach (var document in _views.Select(v => v.ViewModel).OfType<ScriptDocumentViewModel>())
				Capture(document);
		}

		public void Restore(ScriptDocumentViewModel document)
		{
			if (!_expanded.TryGetValue(document.FilePath, out var expanded))
				return;
			foreach (var step in document.AllSteps())
				step.IsExpanded = expanded.Contains(step.Id);
		}
	}
}
