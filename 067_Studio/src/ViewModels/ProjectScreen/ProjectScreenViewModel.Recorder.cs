using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Recorder;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>Recording: the steps a recorder hands back go into the active script.</summary>
	public partial class ProjectScreenViewModel
	{
		private ReactiveCommand<Unit, Unit>? _startScreenRecorder;
		private ReactiveCommand<Unit, Unit>? _startWebRecorder;

		/// <summary>Output: the recorded steps (null when nothing was recorded).</summary>
		public Interaction<RecorderMode, IEnumerable<AbstractStep>?> ShowRecorder { get; } = new();

		public ReactiveCommand<Unit, Unit> StartScreenRecorder => _startScreenRecorder ??= Record(RecorderMode.Screen);

		public ReactiveCommand<Unit, Unit> StartWebRecorder => _startWebRecorder ??= Record(RecorderMode.Web);

		private ReactiveCommand<Unit, Unit> Record(RecorderMode mode) => ReactiveCommand.CreateFromObservable(
			() => ShowRecorder.Handle(mode)
				.Do(steps => InsertIntoActiveDocument(steps?.ToArray() ?? System.Array.Empty<AbstractStep>()))
				.Select(_ => Unit.Default),
			this.WhenAnyValue(x => x.ActiveDocument, x => x.IsExecuting, (document, executing) => document != null && !executing));
	}
}
