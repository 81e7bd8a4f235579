using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using UI.ViewModels.TypeBrowser;
using VALVINOR.Engine;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>
	/// The namespaces the expressions of the scripts see: the engine's defaults, plus (in a project) the ones the
	/// project adds, picked from the namespaces of the loaded assemblies and saved in the project file.
	/// </summary>
	public class NamespacesPanelViewModel : ReactiveObject
	{
		private readonly ProjectScreenViewModel _screen;

		public NamespacesPanelViewModel(ProjectScreenViewModel screen)
		{
			_screen = screen;
			var hasProject = screen.WhenAnyValue(x => x.ProjectTree).Select(p => p != null);
			// ProjectTree and PluggableNamespaces follow the screen's project, which the view watches.
			screen.WhenAnyValue(x => x.ProjectTree).Subscribe(_ =>
			{
				this.RaisePropertyChanged(nameof(ProjectTree));
				this.RaisePropertyChanged(nameof(PluggableNamespaces));
			});
			AddScriptNamespacesCommand = ReactiveCommand.CreateFromObservable(() =>
			{
				var browser = new NamespaceBrowserViewModel(AvailableNamespaces());
				return ShowNameSpacesInteraction.Handle(browser)
					.Where(confirmed => confirmed)
					.Select(_ =>
					{
						foreach (var name in browser.SelectedNamespaces.Where(n => !PluggableNamespaces.Contains(n)))
							PluggableNamespaces.Add(name);
						ProjectTree!.Save();
						return Unit.Default;
					})
					.DefaultIfEmpty(Unit.Default);
			}, hasProject);
			DeleteScriptNamespacesCommand = ReactiveCommand.Create<string?>(name =>
			{
				foreach (var removed in (name == null ? SelectedNameSpaces.ToList() : new List<string> { name }))
					PluggableNamespaces.Remove(removed);
				SelectedNameSpaces.Clear();
				ProjectTree!.Save();
			}, hasProject);
		}

		public ProjectTreeViewModel? ProjectTree => _screen.ProjectTree;

		public IReadOnlyList<string> DefaultNamespaces => Coder.DefaultNamespaces;

		public ObservableCollection<string> PluggableNamespaces => ProjectTree?.Project.ProjectNamespaces ?? new ObservableCollection<string>();

		/// <summary>The project namespaces selected in the list (what DeleteScriptNamespacesCommand with null removes).</summary>
		public List<string> SelectedNameSpaces { get; } = new();

		public ReactiveCommand<Unit, Unit> AddScriptNamespacesCommand { get; }

		public ReactiveCommand<string?, Unit> DeleteScriptNamespacesCommand { get; }

		public Interaction<NamespaceBrowserViewModel, bool> ShowNameSpacesInteraction { get; } = new();

		private IEnumerable<string> AvailableNamespaces() => AppDomain.CurrentDomain.GetAssemblies()
			.Where(a => !a.IsDynamic)
			.SelectMany(a =>
			{
				try
				{
					return a.GetExportedTypes();
				}
				catch (Exception)
				{
					return Type.EmptyTypes;
				}
			})
			.Select(t => t.Namespace)
			.Where(n => !string.IsNullOrEmpty(n) && !DefaultNamespaces.Contains(n) && !PluggableNamespaces.Contains(n))
			.Distinct()
			.OrderBy(n => n)
			.Select(n => n!);
	}
}
