using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using VALVINOR.Engine.Profiling;
using VALVINOR.Engine.Profiling.Helpers;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>The profiler's results: calls and time per step, the slowest first.</summary>
	public class ProfilingControlViewModel : ReactiveObject
	{
		public ProfilingControlViewModel(Profiler profiler) =>
			Items = profiler.Data.OrderByDescending(d => d.TotalMilliseconds).ToList();

		public IReadOnlyList<ProfilingData> Items { get; }

		/// <summary>The screen whose runs were profiled (set by the view that shows the results).</summary>
		public ProjectScreenViewModel? ParentProjectScreen { get; set; }
	}
}
