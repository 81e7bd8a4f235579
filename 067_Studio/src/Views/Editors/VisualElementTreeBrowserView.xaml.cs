using System.Reactive.Disposables;
using ReactiveUI;
using Studio.ViewModels.Editors;

namespace Studio.Views.Editors
{
	/// <summary>Shows the node path of the element last picked in the XPath editor.</summary>
	public partial class VisualElementTreeBrowserView : ReactiveUserControl<VisualElementTreeBrowserViewModel>
	{
		public VisualElementTreeBrowserView()
		{
			InitializeComponent();
			this.WhenActivated(d => this.OneWayBind(ViewModel, vm => vm.Path, v => v.PathListBox.ItemsSource).DisposeWith(d));
		}
	}
}
