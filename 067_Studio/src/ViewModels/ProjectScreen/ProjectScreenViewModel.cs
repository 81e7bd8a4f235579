using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using ObsaNex.Nuget;
using ReactiveUI;
using Splat;
using Studio.Assistive;
using Studio.Interactions;
using Studio.Settings;
using Studio.ViewModels.Creation;
using Studio.ViewModels.Editors;
using Studio.ViewModels.ProjectScreen.Panels;
using VALVINOR.Engine;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>
	/// The workspace of an open project (or a lone script): its documents in the dock, saving, undo/redo, creating files
	/// and running the main script (or the active one) through the engine's ExecutionManager.
	/// </summary>
	public partial class ProjectScreenViewModel : ReactiveObject, IRoutableViewModel, IActivatableViewModel, IFileCreationHostInteractible, IDisposable
	{
		private readonly ProjectScreenServices _services;
		private ScriptDocumentViewModel? _activeDocument;
		private bool _isStepExecutionRequired;
		private bool _isActivityInEdition;

		public ProjectScreenViewModel(IScreen hostScreen, ProjectScreenServices services, string filePath)
		{
			HostScreen = hostScreen;
			_services = services;
			OriginalFilePath = Path.GetFullPath(filePath);

			var project = new FileSaver(OriginalFilePath).ReadProject(out _);
			if (project != null)
			{
				ProjectTree = new ProjectTreeViewModel(project);
				if (ProjectTree.MainScriptPath is { } main && File.Exists(main))
					OpenDocument(main);
			}
			else
			{
				OpenDocument(OriginalFilePath);
			}

			var hasDocument = this.WhenAnyValue(x => x.ActiveDocument).Select(d => d != null);
			Save = ReactiveCommand.CreateFromObservable(() => SaveDocuments(ScriptDocuments.Where(d => d.IsModified || d == ActiveDocument).ToArray()));
			SaveAs = ReactiveCommand.CreateFromObservable(() => ShowFileSavingDialog.Handle(Unit.Default)
				.Where(path => !string.IsNullOrEmpty(path))
				.Do(path => ActiveDocument!.SaveAs(path!))
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default), hasDocument);
			SaveOrDiscardChanges = ReactiveCommand.CreateFromObservable(() => ScriptDocuments.Any(d => d.IsModified)
				? SaveChangesInScriptsAndProjectDialog.Handle(Unit.Default).SelectMany(answer => answer switch
				{
					true => SaveDocuments(ScriptDocuments.Where(d => d.IsModified).ToArray()).Select(_ => true),
					false => Observable.Return(true),
					null => Observable.Return(false),
				})
				: Observable.Return(true));
			ClosingDocument = ReactiveCommand.CreateFromObservable<ScriptDocumentViewModel, bool>(document => document.IsModified
				? SaveChangesInClosingDocumentDialog.Handle(document.Name).SelectMany(answer => answer switch
				{
					true => SaveDocuments(new[] { document }).Select(_ => true),
					false => Observable.Return(true),
					null => Observable.Return(false),
				})
				: Observable.Return(true));
			CloseDocument = ReactiveCommand.Create<ScriptDocumentViewModel>(document =>
			{
				ScriptDocuments.Remove(document);
				if (ActiveDocument == document)
					ActiveDocument = ScriptDocuments.LastOrDefault();
			});
			ReloadAllDocuments = ReactiveCommand.Create(() =>
			{
				var paths = ScriptDocuments.Select(d => d.FilePath).ToList();
				var active = ActiveDocument?.FilePath;
				ScriptDocuments.ToList().ForEach(services.ScriptVisualStateManager.Capture);
				ScriptDocuments.Clear();
				paths.Where(File.Exists).ToList().ForEach(p => services.ScriptVisualStateManager.Restore(OpenDocument(p)));
				ActiveDocument = ScriptDocuments.FirstOrDefault(d => d.FilePath == active) ?? ScriptDocuments.LastOrDefault();
			});
			Undo = ReactiveCommand.Create(() => ActiveDocument?.Undo(), hasDocument);
			Redo = ReactiveCommand.Create(() => ActiveDocument?.Redo(), hasDocument);
			CreateNewFile = ReactiveCommand.CreateFromObservable(() =>
			{
				var host = new FileCreationHostViewModel(services.ScriptTemplateManager, services.ProjectTemplateManager,
					FileCreationKind.Any, Catalog, ProjectTree?.Project.FilePath);
				return ShowFileCreationDialogInteraction.Handle(host)
					.Select(created => created ? WelcomeScreen.WelcomeScreenViewModel.FindOpenablePath(host.CreatedFilePath) : null)
					.Where(path => path != null)
					.Do(path =>
					{
						if (ProjectTree != null && ProjectTree.Project.FilePath != path)
							ProjectTree = new ProjectTreeViewModel(new FileSaver(ProjectTree.Project.FilePath).ReadProject(out _) ?? ProjectTree.Project);
						OpenDocument(path!);
					})
					.Select(_ => true)
					.DefaultIfEmpty(false);
			});
			OpenCatalog = ReactiveCommand.Create(() => VALVINOR.Engine.Helper.ProcessHelper.StartAndDispose(Catalog));

			InitializeExecution();
			InitializePanels();
			InitializeSearch();

			// Once the view is bound (its first activation), a project with dependencies missing from the local cache asks to restore them.
			Activator.Activated.Take(1).ObserveOn(RxApp.MainThreadScheduler)
				.Where(_ => ProjectTree?.Project.Dependencies.Any(d => !Locator.Current.GetService<ILocalDependencyService>()!.CheckLocalCache(d)) == true)
				.SelectMany(_ => ShowRestorePackageDialog.Handle(ProjectTree!))
				.Subscribe();
		}

		public string UrlPathSegment => "project";

		public IScreen HostScreen { get; }

		public ViewModelActivator Activator { get; } = new();

		/// <summary>The file the screen was opened with (the project file, or the lone script).</summary>
		public string OriginalFilePath { get; }

		/// <summary>The folder of the project or script.</summary>
		public string Catalog => Path.GetDirectoryName(OriginalFilePath)!;

		public ProjectTreeViewModel? ProjectTree
		{
			get => _projectTree;
			private set => this.RaiseAndSetIfChanged(ref _projectTree, value);
		}

		private ProjectTreeViewModel? _projectTree;

		public bool IsProjectOpen => ProjectTree != null || ScriptDocuments.Count > 0;

		public ObservableCollection<ScriptDocumentViewModel> ScriptDocuments { get; } = new();

		public ObservableCollection<IEditorViewModel> Editors { get; } = new();

		public ScriptDocumentViewModel? ActiveDocument
		{
			get => _activeDocument;
			set => this.RaiseAndSetIfChanged(ref _activeDocument, value);
		}

		public ILayoutSerializer LayoutSerializer => _services.LayoutSerializer;

		public ApplicationSettings Settings => ApplicationSettings.Default;

		public bool IsStepExecutionRequired
		{
			get => _isStepExecutionRequired;
			set => this.RaiseAndSetIfChanged(ref _isStepExecutionRequired, value);
		}

		/// <summary>An activity's properties are being edited (running waits for it).</summary>
		public bool IsActivityInEdition
		{
			get => _isActivityInEdition;
			set => this.RaiseAndSetIfChanged(ref _isActivityInEdition, value);
		}

		public ReactiveCommand<Unit, Unit> Save { get; }

		public ReactiveCommand<Unit, Unit> SaveAs { get; }

		/// <summary>Output false when the user cancels (the caller must not go on).</summary>
		public ReactiveCommand<Unit, bool> SaveOrDiscardChanges { get; }

		/// <summary>Output: whether the document may close (saved or discarded).</summary>
		public ReactiveCommand<ScriptDocumentViewModel, bool> ClosingDocument { get; }

		public ReactiveCommand<ScriptDocumentViewModel, Unit> CloseDocument { get; }

		public ReactiveCommand<Unit, Unit> ReloadAllDocuments { get; }

		public ReactiveCommand<Unit, Unit> Undo { get; }

		public ReactiveCommand<Unit, Unit> Redo { get; }

		public ReactiveCommand<Unit, bool> CreateNewFile { get; }

		public ReactiveCommand<Unit, Unit> OpenCatalog { get; }

		public Interaction<FileCreationHostViewModel, bool> ShowFileCreationDialogInteraction { get; } = new();

		/// <summary>Output: the path to save to, null when cancelled.</summary>
		public Interaction<Unit, string?> ShowFileSavingDialog { get; } = new();

		public Interaction<Unit, string[]?> ShowMultipleFileSelectionDialog { get; } = new();

		/// <summary>Input: the document's name; output true saves, false discards, null cancels.</summary>
		public Interaction<string, bool?> SaveChangesInClosingDocumentDialog { get; } = new();

		public Interaction<Unit, bool?> SaveChangesInScriptsAndProjectDialog { get; } = new();

		public Interaction<Unit, Unit> FileNotWritableError { get; } = new();

		/// <summary>Opens the script in a document (or activates it when already open).</summary>
		public ScriptDocumentViewModel OpenDocument(string path)
		{
			path = Path.GetFullPath(path);
			var document = ScriptDocuments.FirstOrDefault(d => string.Equals(d.FilePath, path, StringComparison.OrdinalIgnoreCase));
			if (document == null)
			{
				var script = new FileSaver(path).ReadScript(out var exception) ?? throw new InvalidDataException(path, exception);
				document = new ScriptDocumentViewModel(script, path)
				{
					CreateScriptCreationHost = () => new FileCreationHostViewModel(_services.ScriptTemplateManager, _services.ProjectTemplateManager,
						FileCreationKind.Script, Catalog, ProjectTree?.Project.FilePath),
				};
				// Run from a step, and open a called script (relative to the folder runs resolve calls against), as the document's context menu asks.
				document.ChangeCurrentStep
					.SelectMany(step => StartByStep.CanExecute.Take(1).Where(canStart => canStart).SelectMany(_ => StartByStep.Execute(step)))
					.Subscribe();
				document.OpenScriptInNewTab.Subscribe(called => OpenDocument(Path.Combine(Catalog, called)));
				ScriptDocuments.Add(document);
				this.RaisePropertyChanged(nameof(IsProjectOpen));
			}

			ActiveDocument = document;
			return document;
		}

		/// <summary>Saves the documents; a read-only file reports FileNotWritableError and keeps its changes, a blocked one waits for the next save.</summary>
		private IObservable<Unit> SaveDocuments(ScriptDocumentViewModel[] documents) =>
			documents.Aggregate(Observable.Return(Unit.Default), (previous, document) => previous.SelectMany(_ =>
			{
				if (document.IsFileSavingBlocked)
					return Observable.Return(Unit.Default);
				if (File.Exists(document.FilePath) && !FileSaver.IsWritable(document.FilePath))
					return FileNotWritableError.Handle(Unit.Default);
				try
				{
					document.Save();
					return Observable.Return(Unit.Default);
				}
				catch (Exception ex)
				{
					return MessageInteractions.FileSaveError.Handle(ex);
				}
			}));

		public void Dispose() => StopExecutionCore();
	}
}
