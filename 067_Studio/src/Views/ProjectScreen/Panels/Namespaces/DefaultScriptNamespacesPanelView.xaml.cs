/*
 * Shows the view model's default script namespaces in the namespacesDefault list while the control
 * is active; the control's ViewContract attribute lets ReactiveUI pick this view when that
 * contract name is asked for.
 */
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using System.Reactive.Disposables;

namespace Studio.Views.ProjectScreen.Panels.Namespaces
{
    [ViewContract("DefaultScriptNamespacesPanelView")]
    public partial class DefaultScriptNamespacesPanelView
        : ReactiveUserControl<
            NamespacesPanelViewModel>
    {
        public DefaultScriptNamespacesPanelView()
        {
            InitializeComponent();

            // The binding is disposed on deactivation, so an inactive view does not keep following
            // the view model.
            this.WhenActivated(d =>
            {
                this.OneWayBind(
                        ViewModel,
                        vm => vm.DefaultNamespaces,
                        v => v.namespacesDefault.ItemsSource
                    ).DisposeWith(d);
            });
        }
    }
}
