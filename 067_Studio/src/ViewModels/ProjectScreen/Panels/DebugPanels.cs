using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using VALVINOR.Engine;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	public enum BreakpointDisplayType
	{
		All,
		Project,
		Script,
	}

	/// <summary>A step with a breakpoint, with the document it is in.</summary>
	public record BreakpointItem(AbstractStep Step, ScriptDocumentViewModel Document)
	{
		public string ScriptName => Document.Name;

		public int Index => Step.GlobalIndex;

		public string Title => Step.Title;
	}

	/// <summary>The breakpoints of the open documents (Script: of the active one only); remove one or all, go to one.</summary>
	public class BreakpointsPanelViewModel : ReactiveObject
	{
		private readonly ProjectScreenViewModel _screen;
		private BreakpointDisplayType _displayType = BreakpointDisplayType.All;
		private BreakpointItem? _selectedBreakpoint;

		public BreakpointsPanelViewModel(ProjectScreenViewModel screen)
		{
			_screen = screen;
			RemoveAllBreakpoints = ReactiveCommand.Create(() =>
			{
				foreach (var item in Breakpoints.ToList())
					item.Document.Change(() => item.Step.HaveBreakPoint = false);
				Refresh();
			});
			RemoveBreakpointFromStep = ReactiveCommand.Create(() =>
			{
				if (SelectedBreakpoint is { } item)
					item.Document.Change(() => item.Step.HaveBreakPoint = false);
				Refresh();
			});
			FocusOnStep = ReactiveCommand.Create(() =>
			{
				if (SelectedBreakpoint is not { } item)
					return;
				_screen.ActiveDocument = item.Document;
				item.Document.NavigatedStep = item.Step;
			});
			this.WhenAnyValue(x => x.DisplayType).Subscribe(_ => Refresh());
		}

		public string ContentId => "BreakpointsPanel";

		public ObservableCollection<BreakpointItem> Breakpoints { get; } = new();

		public int BreakpointsCount => Breakpoints.Count;

		public BreakpointDisplayType DisplayType
		{
			get => _displayType;
			set => this.RaiseAndSetIfChanged(ref _displayType, value);
		}

		public BreakpointItem? SelectedBreakpoint
		{
			get => _selectedBreakpoint;
			set => this.RaiseAndSetIfChanged(ref _selectedBreakpoint, value);
		}

		public ReactiveCommand<Unit, Unit> RemoveAllBreakpoints { get; }

		public ReactiveCommand<Unit, Unit> RemoveBreakpointFromStep { get; }

		public ReactiveCommand<Unit, Unit> FocusOnStep { get; }

		public void Refresh()
		{
			var documents = DisplayType == BreakpointDisplayType.Script
				? _screen.ActiveDocument is { } active ? new[] { active } : Array.Empty<ScriptDocumentViewModel>()
				: _screen.ScriptDocuments.ToArray();
			Breakpoints.Clear();
			foreach (var document in documents)
				foreach (var step in document.AllSteps().Where(s => s.HaveBreakPoint))
					Breakpoints.Add(new BreakpointItem(step, document));
			this.RaisePropertyChanged(nameof(BreakpointsCount));
		}
	}

	/// <summary>An expression watched while the run is paused: its value in the run's context, or the error computing it.</summary>
	public class WatchPanelItemViewModel : ReactiveObject
	{
		private string _expression = string.Empty;
		private object? _computedValue;

		public string Expression
		{
			get => _expression;
			set => this.RaiseAndSetIfChanged(ref _expression, value);
		}

		public object? ComputedValue
		{
			get => _computedValue;
			private set => this.RaiseAndSetIfChanged(ref _computedValue, value);
		}

		public void Compute(Context context, IEnumerable<string> namespaces)
		{
			if (string.IsNullOrWhiteSpace(Expression))
			{
				ComputedValue = null;
				return;
			}

			try
			{
				ComputedValue = Coder.ExecuteExpression(Expression, namespaces, context);
			}
			catch (Exception ex)
			{
				ComputedValue = ex;
			}
		}
	}

	/// <summary>Watched expressions, recomputed each time the run pauses; IsValid: none of them failed.</summary>
	public class WatchPanelViewModel : ReactiveObject
	{
		public string ContentId => "WatchPanel";

		public ObservableCollection<WatchPanelItemViewModel> Items { get; } = new() { new WatchPanelItemViewModel() };

		/// <summary>The namespaces the expressions are computed (and completed) with.</summary>
		public IReadOnlyList<string> ScriptNamespaces { get; set; } = Coder.DefaultNamespaces;

		public bool IsValid => Items.All(i => i.ComputedValue is not Exception);

		public void Compute(Context context)
		{
			foreach (var item in Items)
				item.Compute(context, ScriptNamespaces);
			this.RaisePropertyChanged(nameof(IsValid));
		}
	}

	public class ContextVariableViewModel : ReactiveObject
	{
		public ContextVariableViewModel(ContextVariable variable) => Variable = variable;

		public ContextVariable Variable { get; }

		public string Name => Variable.Name;

		public Type Type => Variable.Type;

		public object Value => Variable.Value;
	}

	/// <summary>The variables of the paused run, with the namespaces an edited value is evaluated with.</summary>
	public class ContextVariablesPanelViewModel : ReactiveObject
	{
		private readonly ObservableCollection<ContextVariableViewModel> _variables = new();
		private Context _context = new();

		public ContextVariablesPanelViewModel() => Variables = new(_variables);

		public string ContentId => "ContextVariablesPanel";

		public ReadOnlyObservableCollection<ContextVariableViewModel> Variables { get; }

		/// <summary>Opens the object explorer on a variable's value.</summary>
		public Interaction<ContextVariableViewModel, Unit> ShowObjectExporer { get; } = new();

		public IReadOnlyList<string> Namespaces => Coder.DefaultNamespaces;

		public Context Context
		{
			get => _context;
			private set => this.RaiseAndSetIfChanged(ref _context, value);
		}

		public bool IsValid => Variables.Count > 0;

		public void Show(Context context)
		{
			Context = context;
			_variables.Clear();
			foreach (var variable in context)
				_variables.Add(new ContextVariableViewModel(variable));
			this.RaisePropertyChanged(nameof(IsValid));
		}
	}

	/// <summary>An error or warning: of a step's property, or the error a run ended with.</summary>
	public class ErrorItemViewModel : ReactiveObject
	{
		public ErrorItemViewModel(string message, bool isWarning, AbstractStep? step, ProjectScreenViewModel screen)
		{
			Message = message;
			IsWarning = isWarning;
			Step = step;
			NavigateToStep = ReactiveCommand.Create(() =>
			{
				var document = step == null ? null : screen.ScriptDocuments.FirstOrDefault(d => d.AllSteps().Contains(step));
				if (document == null)
					return;
				screen.ActiveDocument = document;
				document.NavigatedStep = step;
			});
		}

		public string Message { get; }

		public bool IsWarning { get; }

		public AbstractStep? Step { get; }

		public int? Index => Step?.GlobalIndex;

		public ReactiveCommand<Unit, Unit> NavigateToStep { get; }
	}

	/// <summary>The errors and warnings of the active document's steps and the last run's error, filtered by kind.</summary>
	public class ErrorPanelViewModel : ReactiveObject
	{
		private readonly ProjectScreenViewModel _screen;
		private ErrorItemViewModel? _selectedItem;
		private bool _showErrors = true;
		private bool _showWarnings = true;
		private ScriptExceptionInfo? _runError;

		public ErrorPanelViewModel(ProjectScreenViewModel screen)
		{
			_screen = screen;
			this.WhenAnyValue(x => x.ShowErrors, x => x.ShowWarnings).Subscribe(_ => Refresh());
		}

		public string ContentId => "ErrorPanel";

		private readonly ObservableCollection<ErrorItemViewModel> _exceptions = new();

		public ReadOnlyObservableCollection<ErrorItemViewModel> Exceptions => _exceptionsView ??= new(_exceptions);

		private ReadOnlyObservableCollection<ErrorItemViewModel>? _exceptionsView;

		public ErrorItemViewModel? SelectedItem
		{
			get => _selectedItem;
			set => this.RaiseAndSetIfChanged(ref _selectedItem, value);
		}

		public bool ShowErrors
		{
			get => _showErrors;
			set => this.RaiseAndSetIfChanged(ref _showErrors, value);
		}

		public bool ShowWarnings
		{
			get => _showWarnings;
			set => this.RaiseAndSetIfChanged(ref _showWarnings, value);
		}

		public void SetRunError(ScriptExceptionInfo? info)
		{
			_runError = info;
			Refresh();
		}

		public void Clear() => SetRunError(null);

		public void Refresh()
		{
			_exceptions.Clear();
			if (ShowErrors && _runError != null)
				_exceptions.Add(new ErrorItemViewModel(_runError.Exception.Message, false, _runError.Step, _screen));
			foreach (var step in _screen.ActiveDocument?.AllSteps() ?? Enumerable.Empty<AbstractStep>())
			{
				if (ShowErrors && step.HaveErrors)
					_exceptions.Add(new ErrorItemViewModel(step.ErrorString, false, step, _screen));
				if (ShowWarnings && step.HasWarnings)
					_exceptions.Add(new ErrorItemViewModel(step.WarningString, true, step, _screen));
			}
		}
	}
}
