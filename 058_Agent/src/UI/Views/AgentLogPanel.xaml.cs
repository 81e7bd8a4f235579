/*
 * Displays the log by binding the view model's Logs collection as the list view's items source
 * while the control is active.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Agent.UI.ViewModels;

namespace Agent.UI.Views
{
    public partial class AgentLogPanel : ReactiveUserControl<LogViewModel>
    {
        public AgentLogPanel()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.Logs, v => v.LogItemsListView.ItemsSource)
                    .DisposeWith(d);
            });
        }
    }
}
