using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Project.Commands;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools;
using UI.Assistive;
using VALVINOR.Engine;
using VALVINOR.Engine.Enums;
using VALVINOR.Logic;
using VALVINOR.Logic.Params;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>The dock panels of the active script: project tree, step properties, parameters, variables and log.</summary>
	public partial class ProjectScreenViewModel
	{
		private ProjectTreePanelViewModel? _projectTreePanelViewModel;
		private StepPropertiesPanelViewModel? _stepPropertiesPanelViewModel;
		private ScriptParametersPanelViewModel? _scriptParametersPanelViewModel;
		private UserVariablesPanelViewModel? _userVariablesViewModel;
		private VariablesPanelViewModel? _variablesPanelViewModel;
		private LogPanelViewModel? _logPanelViewModel;

		public ProjectTreePanelViewModel ProjectTreePanelViewModel => _projectTreePanelViewModel ??= new(this);

		public StepPropertiesPanelViewModel StepPropertiesPanelViewModel => _stepPropertiesPanelViewModel ??= new(this);

		public ScriptParametersPanelViewModel ScriptParametersPanelViewModel => _scriptParametersPanelViewModel ??= new(this);

		public UserVariablesPanelViewModel UserVariablesViewModel => _userVariablesViewModel ??= new(this);

		public VariablesPanelViewModel VariablesPanelViewModel => _variablesPanelViewModel ??= new(this);

		public LogPanelViewModel LogPanelViewModel => _logPanelViewModel ??= new(ExecutionManager);
	}
}

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>The project tree panel: routes to the tree of the open project.</summary>
	public class ProjectTreePanelViewModel : ReactiveObject, IScreen
	{
		private readonly ObservableAsPropertyHelper<ProjectTreeViewModel?> _projectTree;

		public ProjectTreePanelViewModel(ProjectScreenViewModel screen)
		{
			_projectTree = screen.WhenAnyValue(x => x.ProjectTree).ToProperty(this, x => x.ProjectTree);
			// The open project's tree, or the page that creates a project while a lone script is open.
			screen.WhenAnyValue(x => x.ProjectTree).Subscribe(tree => Router.NavigateAndReset.Execute(tree == null
				? new ProjectTreeEmptyContentViewModel(this, screen)
				: new ProjectTreeMainContentViewModel(this, screen, tree)).Subscribe());
		}

		public string ContentId => "ProjectTreePanel";

		public RoutingState Router { get; } = new();

		public ProjectTreeViewModel? ProjectTree => _projectTree.Value;
	}

	/// <summary>The properties of the step navigated to in the active script; none while no step is.</summary>
	public partial class StepPropertiesPanelViewModel : ReactiveObject
	{
		private readonly ObservableAsPropertyHelper<AbstractStep?> _step;

		public StepPropertiesPanelViewModel(ProjectScreenViewModel screen)
		{
			_screen = screen;
			_step = screen.WhenAnyValue(x => x.ActiveDocument)
				.Select(document => document == null
					? Observable.Return<AbstractStep?>(null)
					: document.WhenAnyValue(d => d.NavigatedStep).Merge(VariablesPanelViewModel.Changes(document.EditableSteps)
						.Where(_ => document.EditableSteps.Count == 1).Select(_ => document.EditableSteps[0])))
				.Switch()
				.ToProperty(this, x => x.Step);
			this.WhenAnyValue(x => x.Step).Subscribe(_ => OnStepChanged());
		}

		public AbstractStep? Step => _step.Value;

		public bool IsContextDisabled => Step == null;
	}

	/// <summary>
	/// Shared part of the parameters and user variables panels: the active script's list, its selection, copy/paste
	/// (copies are kept here, pasted under a free name), rename through the rename dialog and removal.
	/// </summary>
	public abstract class ScriptVariablesPanelViewModelBase<T> : ReactiveObject where T : Variable, new()
	{
		private static readonly List<T> CopiedItems = new();
		private readonly Func<Script, ObservableCollection<T>> _items;

		protected ScriptVariablesPanelViewModelBase(ProjectScreenViewModel screen, Func<Script, ObservableCollection<T>> items)
		{
			Screen = screen;
			_items = items;
			ItemsObservable = screen.WhenAnyValue(x => x.ActiveDocument).Select(document => document == null ? null : items(document.Script));

			Copy = ReactiveCommand.Create(() =>
			{
				CopiedItems.Clear();
				CopiedItems.AddRange(Selected.OfType<T>().Select(CopyOf));
			});
			Paste = ReactiveCommand.Create(() => Change(list =>
			{
				foreach (var item in CopiedItems)
				{
					var copy = CopyOf(item);
					copy.Name = FreeName(list, item.Name);
					list.Add(copy);
				}
			}));
			Remove = ReactiveCommand.Create(() =>
			{
				var selected = Selected.OfType<T>().ToList();
				Change(list => selected.ForEach(item => list.Remove(item)));
			});
			Rename = ReactiveCommand.CreateFromObservable(() => Selected.OfType<T>().FirstOrDefault() is { } item && Screen.ActiveDocument is { } document
				? RenameDialog.Handle(new RenameVariableViewModel(new VariableSearchService(), document, null, null, item.Name)).Select(_ => Unit.Default)
				: Observable.Return(Unit.Default));
		}

		protected ProjectScreenViewModel Screen { get; }

		/// <summary>The active script's list, null while no script is active.</summary>
		protected IObservable<ObservableCollection<T>?> ItemsObservable { get; }

		protected IList Selected { get; } = new ObservableCollection<object>();

		protected ReactiveCommand<Unit, Unit> Copy { get; }

		protected ReactiveCommand<Unit, Unit> Paste { get; }

		protected ReactiveCommand<Unit, Unit> Remove { get; }

		protected ReactiveCommand<Unit, Unit> Rename { get; }

		protected Interaction<RenameVariableViewModel, bool> RenameDialog { get; } = new();

		private void Change(Action<ObservableCollection<T>> change)
		{
			if (Screen.ActiveDocument is { } document)
				document.Change(() => change(_items(document.Script)));
		}

		private static T CopyOf(T item)
		{
			var copy = new T
			{
				Name = item.Name,
				Description = item.Description,
				Type = item.Type,
				DefaultValueExpression = item.DefaultValueExpression,
			};
			if (item is Parameter parameter && copy is Parameter parameterCopy)
				parameterCopy.RunnerType = parameter.RunnerType;
			return copy;
		}

		private static string FreeName(ICollection<T> list, string name)
		{
			var candidate = name;
			for (var i = 1; list.Any(v => v.Name == candidate); i++)
				candidate = name + i;
			return candidate;
		}
	}

	/// <summary>The active script's parameters.</summary>
	public class ScriptParametersPanelViewModel : ScriptVariablesPanelViewModelBase<Parameter>
	{
		private readonly ObservableAsPropertyHelper<ObservableCollection<Parameter>?> _scriptParameters;
		private readonly ObservableAsPropertyHelper<int> _parametersCount;

		public ScriptParametersPanelViewModel(ProjectScreenViewModel screen) : base(screen, script => script.Params)
		{
			_scriptParameters = ItemsObservable.ToProperty(this, x => x.ScriptParameters);
			_parametersCount = ItemsObservable
				.Select(list => list == null ? Observable.Return(0) : list.WhenAnyValue(l => l.Count))
				.Switch()
				.ToProperty(this, x => x.ParametersCount);
		}

		public static IEnumerable<Type> AllTypes => BrowsableTypes.All;

		public string ContentId => "ScriptParametersPanel";

		public ObservableCollection<Parameter>? ScriptParameters => _scriptParameters.Value;

		public int ParametersCount => _parametersCount.Value;

		public IList SelectedParameters => Selected;

		public ReactiveCommand<Unit, Unit> CopyParametersCommand => Copy;

		public ReactiveCommand<Unit, Unit> PasteParametersCommand => Paste;

		public ReactiveCommand<Unit, Unit> RenameParameterCommand => Rename;

		public ReactiveCommand<Unit, Unit> RemoveParameterCommand => Remove;

		public ReactiveCommand<Unit, Unit> RemoveSelectedParameters => Remove;

		public Interaction<RenameVariableViewModel, bool> ShowParameterRenameDialog => RenameDialog;
	}

	/// <summary>The active script's own variables.</summary>
	public class UserVariablesPanelViewModel : ScriptVariablesPanelViewModelBase<Variable>
	{
		private static readonly ObservableCollection<Variable> NoVariables = new();
		private readonly ObservableAsPropertyHelper<ObservableCollection<Variable>> _userVariables;

		public UserVariablesPanelViewModel(ProjectScreenViewModel screen) : base(screen, script => script.Variables) =>
			_userVariables = ItemsObservable.Select(list => list ?? NoVariables).ToProperty(this, x => x.UserVariables, NoVariables);

		public static IEnumerable<Type> AllTypes => BrowsableTypes.All;

		public string ContentId => "UserVariablesPanel";

		public ObservableCollection<Variable> UserVariables => _userVariables.Value;

		public IList SelectedVariables => Selected;

		public ReactiveCommand<Unit, Unit> CopyVariablesCommand => Copy;

		public ReactiveCommand<Unit, Unit> PasteVariablesCommand => Paste;

		public ReactiveCommand<Unit, Unit> RenameVariableCommand => Rename;

		public ReactiveCommand<Unit, Unit> DeleteVariableCommand => Remove;

		public Interaction<RenameVariableViewModel, bool> ShowVariableRenameDialogInteraction => RenameDialog;
	}

	/// <summary>All variables the active script declares (its parameters and its own variables), renamable in place.</summary>
	public class VariablesPanelViewModel : ReactiveObject
	{
		private readonly ProjectScreenViewModel _screen;
		private ContextVariableViewModel? _selectedArgument;

		public VariablesPanelViewModel(ProjectScreenViewModel screen)
		{
			_screen = screen;
			// Rebuilt when another script becomes active and when the active one's parameters or variables are added or removed.
			screen.WhenAnyValue(x => x.ActiveDocument)
				.Select(document => document == null
					? Observable.Return(Unit.Default)
					: Changes(document.Script.Params).Merge(Changes(document.Script.Variables)).StartWith(Unit.Default))
				.Switch()
				.Subscribe(_ => Refresh());
			RenameVariableCommand = ReactiveCommand.CreateFromObservable(() => SelectedArgument is { } variable && screen.ActiveDocument is { } document
				? ShowVariableRenameDialog.Handle(new RenameVariableViewModel(new VariableSearchService(), document, null, null, variable.Name))
					.Do(renamed => { if (renamed) Refresh(); })
					.Select(_ => Unit.Default)
				: Observable.Return(Unit.Default));
		}

		public string ContentId => "VariablesPanel";

		public ObservableCollection<ContextVariableViewModel> Variables { get; } = new();

		public bool IsContextDisabled => _screen.ActiveDocument == null;

		public ContextVariableViewModel? SelectedArgument
		{
			get => _selectedArgument;
			set => this.RaiseAndSetIfChanged(ref _selectedArgument, value);
		}

		public ReactiveCommand<Unit, Unit> RenameVariableCommand { get; }

		public Interaction<RenameVariableViewModel, bool> ShowVariableRenameDialog { get; } = new();

		internal static IObservable<Unit> Changes(INotifyCollectionChanged collection) =>
			Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
				h => collection.CollectionChanged += h, h => collection.CollectionChanged -= h).Select(_ => Unit.Default);

		private void Refresh()
		{
			Variables.Clear();
			if (_screen.ActiveDocument?.Script is { } script)
				foreach (var variable in script.Params.Cast<Variable>().Concat(script.Variables))
					Variables.Add(new ContextVariableViewModel(new ContextVariable(variable.Name, script.Name, DataElementType.Simple, variable.Type, variable.Value)));
			this.RaisePropertyChanged(nameof(IsContextDisabled));
		}
	}

	/// <summary>The log panel: what the engine logs while a script runs, a line an entry as the project's log file has it.</summary>
	public class LogPanelViewModel : ReactiveObject
	{
		public LogPanelViewModel(ExecutionManager executionManager) =>
			executionManager.OnLog += (_, e) => RxApp.MainThreadScheduler.Schedule(() =>
				Entries.Add($"{e.TimeStamp:yyyy-MM-dd HH:mm:ss} {e.Level} {e.FormattedMessage}"));

		public ObservableCollection<string> Entries { get; } = new();
	}
}
