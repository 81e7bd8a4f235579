using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using ReactiveUI;
using VALVINOR.Engine.Helper;
using VALVINOR.Enums;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>The toolbar's tools: project analysis, the scraping master, the profiler, Git and the project log.</summary>
	public partial class ProjectScreenViewModel
	{
		private ReactiveCommand<Unit, Unit>? _analyzeProject;
		private ReactiveCommand<Unit, Unit>? _runScrapingDataMaster;
		private ReactiveCommand<Unit, Unit>? _startProfiler;
		private ReactiveCommand<Unit, Unit>? _stopProfiler;
		private ReactiveCommand<Unit, Unit>? _openGit;
		private ReactiveCommand<Unit, Unit>? _openProjectLog;

		/// <summary>Output: the XML the master produced and the step built from it (null when cancelled).</summary>
		public Interaction<Unit, (string?, AbstractStep?)> ShowScrapingMaster { get; } = new();

		public Interaction<ProfilingControlViewModel, Unit> ShowProfilerResults { get; } = new();

		public Interaction<Unit, Unit> ShowGitDialog { get; } = new();

		/// <summary>Brings the search result panel forward.</summary>
		public Interaction<Unit, Unit> SetActivePanelResult { get; } = new();

		/// <summary>The file the engine's log lines of this screen's runs are appended to.</summary>
		public string ProjectLogPath => Path.ChangeExtension(OriginalFilePath, ".log");

		/// <summary>Checks the C# expressions of the open scripts' steps; the error panel lists what does not parse.</summary>
		public ReactiveCommand<Unit, Unit> AnalyzeProject => _analyzeProject ??= ReactiveCommand.Create(() =>
		{
			foreach (var step in ScriptDocuments.SelectMany(d => d.AllSteps()))
				AnalyzeStep(step);
			ErrorPanelViewModel.Refresh();
		});

		/// <summary>The scraping master's step goes into the active script.</summary>
		public ReactiveCommand<Unit, Unit> RunScrapingDataMaster => _runScrapingDataMaster ??= ReactiveCommand.CreateFromObservable(
			() => ShowScrapingMaster.Handle(Unit.Default)
				.Where(result => result.Item2 != null)
				.Do(result => InsertIntoActiveDocument(new[] { result.Item2! }))
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default),
			this.WhenAnyValue(x => x.ActiveDocument).Select(d => d != null));

		public ReactiveCommand<Unit, Unit> StartProfiler => _startProfiler ??= ReactiveCommand.Create(ExecutionManager.Profiler.Start,
			ProfilerRunning().Select(running => !running));

		/// <summary>Stops counting and shows what the runs since StartProfiler spent in each step.</summary>
		public ReactiveCommand<Unit, Unit> StopProfiler => _stopProfiler ??= ReactiveCommand.CreateFromObservable(() =>
		{
			ExecutionManager.Profiler.Stop();
			return ShowProfilerResults.Handle(new ProfilingControlViewModel(ExecutionManager.Profiler.Clone()));
		}, ProfilerRunning());

		public ReactiveCommand<Unit, Unit> OpenGit => _openGit ??= ReactiveCommand.CreateFromObservable(() => ShowGitDialog.Handle(Unit.Default));

		public ReactiveCommand<Unit, Unit> OpenProjectLog => _openProjectLog ??= ReactiveCommand.Create(() =>
		{
			if (File.Exists(ProjectLogPath))
				ProcessHelper.StartAndDispose(ProjectLogPath);
		});

		/// <summary>Inserts steps after the last selected step of the active script (or at its end) and shows the first.</summary>
		public void InsertIntoActiveDocument(AbstractStep[] steps)
		{
			if (ActiveDocument is not { } document || steps.Length == 0)
				return;
			var anchor = document.EditableSteps.LastOrDefault();
			var parent = anchor?.Parent ?? document.Script.Logic;
			document.InsertAt(parent, anchor == null ? parent.Childs.Count : anchor.Index + 1, steps);
			document.NavigatedStep = steps[0];
		}

		/// <summary>Replaces each value's errors with the C# parser's for its expression (values that are not run as expressions have none).</summary>
		internal static void AnalyzeStep(AbstractStep step)
		{
			foreach (var value in step.PropertyValues)
			{
				value.Errors.Clear();
				if (value.DataType != StepPropertyValueDataType.Expression || string.IsNullOrWhiteSpace(value.Expression))
					continue;
				var parsed = SyntaxFactory.ParseExpression(value.Expression);
				foreach (var diagnostic in parsed.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error))
					value.Errors.Add(diagnostic.GetMessage());
			}
		}

		private IObservable<bool> ProfilerRunning() =>
			Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventArgs>(ExecutionManager.Profiler, nameof(ExecutionManager.Profiler.PropertyChanged))
				.Select(_ => ExecutionManager.Profiler.IsRunning)
				.StartWith(ExecutionManager.Profiler.IsRunning);
	}
}
