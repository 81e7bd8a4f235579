using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ReactiveUI;
using VALVINOR.Engine;
using VALVINOR.Engine.Enums;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>Running: the project's main script (or the active document) in the engine, plain or debug.</summary>
	public partial class ProjectScreenViewModel
	{
		private ObservableAsPropertyHelper<bool> _isExecuting = null!;

		public ExecutionManager ExecutionManager { get; } = new();

		public bool IsExecuting => _isExecuting.Value;

		public ReactiveCommand<Unit, Unit> StartScript { get; private set; } = null!;

		/// <summary>Runs pausing at breakpoints.</summary>
		public ReactiveCommand<Unit, Unit> StartDebug { get; private set; } = null!;

		/// <summary>Runs from the given step (null: from the start).</summary>
		public ReactiveCommand<ExecutableStep?, Unit> StartByStep { get; private set; } = null!;

		/// <summary>Debug run to the step whose breakpoint the caller set.</summary>
		public ReactiveCommand<Unit, Unit> StartByStepCommand { get; private set; } = null!;

		/// <summary>The run IsStepExecutionRequired asks for: a debug run (to the breakpoints) when set, else plain.</summary>
		public ReactiveCommand<Unit, Unit> ExecuteProjectCommand { get; private set; } = null!;

		public ReactiveCommand<Unit, Unit> PauseExecution { get; private set; } = null!;

		public ReactiveCommand<Unit, Unit> ContinueExecution { get; private set; } = null!;

		/// <summary>While paused in a debug run: executes the current step and pauses before the next.</summary>
		public ReactiveCommand<Unit, Unit> NextStep { get; private set; } = null!;

		public ReactiveCommand<Unit, Unit> StopExecution { get; private set; } = null!;

		/// <summary>While paused at a failed step: runs it again.</summary>
		public ReactiveCommand<Unit, Unit> RetryStep { get; private set; } = null!;

		/// <summary>While paused at a failed step: goes on with the next one.</summary>
		public ReactiveCommand<Unit, Unit> IgnoreStep { get; private set; } = null!;

		public Interaction<Unit, Unit> CollapseStudio { get; } = new();

		public Interaction<Unit, Unit> RestoreStudio { get; } = new();

		/// <summary>Shows the step the run is at in its document.</summary>
		public ReactiveCommand<Unit, Unit> NavigateToCurrentStep { get; private set; } = null!;

		private void InitializeExecution()
		{
			var isExecuting = Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventArgs>(ExecutionManager, nameof(ExecutionManager.PropertyChanged))
				.Where(e => e.EventArgs.PropertyName is nameof(ExecutionManager.IsExecuting) or nameof(ExecutionManager.IsPausing))
				.Select(_ => ExecutionManager.IsExecuting)
				.StartWith(false)
				.DistinctUntilChanged()
				.ObserveOn(RxApp.MainThreadScheduler);
			_isExecuting = isExecuting.ToProperty(this, x => x.IsExecuting);
			var isPausing = Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventArgs>(ExecutionManager, nameof(ExecutionManager.PropertyChanged))
				.Select(_ => ExecutionManager.IsExecuting && ExecutionManager.IsPausing)
				.StartWith(false)
				.DistinctUntilChanged()
				.ObserveOn(RxApp.MainThreadScheduler);

			EditableSPV.CollectionChanged += (_, _) => IsActivityInEdition = EditableSPV.Count > 0;
			var canStart = this.WhenAnyValue(x => x.IsExecuting, x => x.IsActivityInEdition, x => x.ActiveDocument,
				(executing, editing, document) => !executing && !editing && (document != null || ProjectTree?.MainScriptPath != null));

			StartScript = ReactiveCommand.CreateFromTask(() => RunAsync(debug: false, stepByStep: false, null), canStart);
			StartDebug = ReactiveCommand.CreateFromTask(() => RunAsync(debug: true, stepByStep: false, null), canStart);
			StartByStepCommand = ReactiveCommand.CreateFromTask(() => RunAsync(debug: true, stepByStep: false, null), canStart);
			StartByStep = ReactiveCommand.CreateFromTask<ExecutableStep?>(step => RunAsync(debug: true, stepByStep: false, step), canStart);
			ExecuteProjectCommand = ReactiveCommand.CreateFromTask(async () =>
			{
				try
				{
					await RunAsync(debug: IsStepExecutionRequired, stepByStep: false, null);
				}
				finally
				{
					IsStepExecutionRequired = false;
				}
			}, canStart);
			PauseExecution = ReactiveCommand.Create(ExecutionManager.Pause, isExecuting.CombineLatest(isPausing, (e, p) => e && !p));
			ContinueExecution = ReactiveCommand.Create(() =>
			{
				ExecutionManager.StepByStep = false;
				ExecutionManager.Resume();
			}, isPausing);
			NextStep = ReactiveCommand.Create(() =>
			{
				ExecutionManager.StepByStep = true;
				ExecutionManager.Resume();
			}, isPausing);
			StopExecution = ReactiveCommand.Create(StopExecutionCore, isExecuting);
			var isPausedAtError = Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventArgs>(ExecutionManager, nameof(ExecutionManager.PropertyChanged))
				.Select(_ => ExecutionManager.IsScriptExceptionAndPause)
				.StartWith(false)
				.DistinctUntilChanged()
				.ObserveOn(RxApp.MainThreadScheduler);
			RetryStep = ReactiveCommand.Create(ExecutionManager.RetryStep, isPausedAtError);
			IgnoreStep = ReactiveCommand.Create(ExecutionManager.IgnoreStep, isPausedAtError);
			NavigateToCurrentStep = ReactiveCommand.Create(() =>
			{
				var step = ExecutionManager.CurrentStep;
				var document = step == null ? null : ScriptDocuments.FirstOrDefault(d => d.AllSteps().Contains(step));
				if (document == null)
					return;
				ActiveDocument = document;
				document.NavigatedStep = step;
			});

			var logLock = new object();
			ExecutionManager.OnLog += (_, e) =>
			{
				lock (logLock)
					File.AppendAllText(ProjectLogPath, $"{e.TimeStamp:yyyy-MM-dd HH:mm:ss} {e.Level} {e.FormattedMessage}{Environment.NewLine}");
			};
			ExecutionManager.OnScriptException += info => RxApp.MainThreadScheduler.Schedule(() => NavigateToCurrentStep.Execute().Subscribe());
		}

		/// <summary>
		/// Saves the changed documents, then runs the project's main script (a lone script: the active document) from its
		/// file, with the project folder for relative script calls.
		/// </summary>
		private async Task RunAsync(bool debug, bool stepByStep, ExecutableStep? startStep)
		{
			await Save.Execute();
			var document = startStep != null
				? ScriptDocuments.First(d => d.AllSteps().Contains(startStep))
				: ProjectTree?.MainScriptPath is { } main ? OpenDocument(main) : ActiveDocument!;

			ExecutionManager.Directory = Catalog;
			ExecutionManager.IsDebug = debug;
			ExecutionManager.StepByStep = stepByStep;
			var pauseOnError = Settings.PauseOnScriptException;
			ExecutionManager.PauseOnStepError = pauseOnError == PauseOnScriptExceptionMode.Always || (debug && pauseOnError == PauseOnScriptExceptionMode.OnlyDebug);
			// A plain run works on the desktop: the studio steps aside until it ends.
			if (!debug)
				await CollapseStudio.Handle(Unit.Default);
			try
			{
				await ExecutionManager.StartAsync(document.Script, startStep: startStep);
			}
			finally
			{
				if (!debug)
					await RestoreStudio.Handle(Unit.Default);
			}
		}

		private void StopExecutionCore()
		{
			ExecutionManager.IsDebug = false;
			ExecutionManager.Stop();
		}
	}
}
