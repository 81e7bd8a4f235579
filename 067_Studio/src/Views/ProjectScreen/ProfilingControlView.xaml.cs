using System.Reactive.Disposables;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen;

namespace Studio.Views.ProjectScreen
{
	/// <summary>The profiler's results, one row per step.</summary>
	public partial class ProfilingControlView : ReactiveWindow<ProfilingControlViewModel>
	{
		public ProfilingControlView()
		{
			InitializeComponent();
			this.WhenActivated(d => this.OneWayBind(ViewModel, vm => vm.Items, v => v.ItemsDataGrid.ItemsSource).DisposeWith(d));
		}
	}
}
