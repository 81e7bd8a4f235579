using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Panels.Activities;
using Studio.ViewModels.ProjectScreen.Panels.Notifications;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>The dock panels: breakpoints, watch, context variables, errors and notifications, fed by the documents and the run.</summary>
	public partial class ProjectScreenViewModel
	{
		public BreakpointsPanelViewModel BreakpointsPanelViewModel { get; private set; } = null!;

		public WatchPanelViewModel WatchPanelViewModel { get; } = new();

		public ContextVariablesPanelViewModel ContextVariablesPanelViewModel { get; } = new();

		public ErrorPanelViewModel ErrorPanelViewModel { get; private set; } = null!;

		public NotificationPanelViewModel NotificationPanelViewModel { get; private set; } = null!;

		public ReactiveCommand<Unit, Unit> ClearErrors { get; private set; } = null!;

		public ActivityPanelViewModel ActivityPanelViewModel { get; } = new();

		public NamespacesPanelViewModel NamespacesPanelViewModel { get; private set; } = null!;

		private void InitializePanels()
		{
			BreakpointsPanelViewModel = new BreakpointsPanelViewModel(this);
			ErrorPanelViewModel = new ErrorPanelViewModel(this);
			NotificationPanelViewModel = new NotificationPanelViewModel(_services.NotificationManager, _services.NotificationHandlerContainer);
			ClearErrors = ReactiveCommand.Create(ErrorPanelViewModel.Clear);
			NamespacesPanelViewModel = new NamespacesPanelViewModel(this);

			// A picked activity becomes a step after the last selected one (or at the end) of the active script.
			ActivityPanelViewModel.ActivityToAddInScript.Subscribe(activity =>
			{
				if (ActiveDocument is not { } document)
					return;
				var anchor = document.EditableSteps.LastOrDefault();
				var parent = anchor?.Parent ?? document.Script.Logic;
				var step = StepFactory.Create(activity);
				document.InsertAt(parent, anchor == null ? parent.Childs.Count : anchor.Index + 1, new[] { step });
				document.NavigatedStep = step;
			});

			// Also after each change, undo or redo of the active script (a breakpoint toggled, a step added).
			this.WhenAnyValue(x => x.ActiveDocument)
				.Select(document => document?.Changed.Where(e => e.PropertyName == nameof(ScriptDocumentViewModel.CanUndo)).Select(_ => Unit.Default).StartWith(Unit.Default)
					?? Observable.Return(Unit.Default))
				.Switch()
				.Subscribe(_ =>
			{
				BreakpointsPanelViewModel.Refresh();
				ErrorPanelViewModel.Refresh();
			});

			// While a run is paused its variables and the watched expressions are shown.
			Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventArgs>(ExecutionManager, nameof(ExecutionManager.PropertyChanged))
				.Where(e => e.EventArgs.PropertyName == nameof(ExecutionManager.IsPausing) && ExecutionManager.IsPausing)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{
					ContextVariablesPanelViewModel.Show(ExecutionManager.Context);
					WatchPanelViewModel.Compute(ExecutionManager.Context);
				});
			ExecutionManager.OnScriptException += info => RxApp.MainThreadScheduler.Schedule(() => ErrorPanelViewModel.SetRunError(info));
			ExecutionManager.OnRuntimeException += info => RxApp.MainThreadScheduler.Schedule(() => ErrorPanelViewModel.SetRunError(info));
		}
	}
}
