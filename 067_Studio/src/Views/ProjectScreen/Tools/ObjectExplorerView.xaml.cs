using System.Reactive.Disposables;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Tools;

namespace Studio.Views.ProjectScreen.Tools
{
	public partial class ObjectExplorerView : ReactiveUserControl<ObjectExplorerViewModel>
	{
		public ObjectExplorerView()
		{
			InitializeComponent();
			this.WhenActivated(d => this.OneWayBind(ViewModel, vm => vm.Nodes, v => v.ObjectTree.ItemsSource).DisposeWith(d));
		}
	}
}
