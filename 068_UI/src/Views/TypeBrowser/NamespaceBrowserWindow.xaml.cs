/*
 * Dialog for picking namespaces from a searchable list. Bindings are made on activation and
 * disposed on deactivation. The list's multi-selection is not bound, so the view model gets it
 * through an interaction that copies the selected items into SelectedNamespaces. Running the OK
 * command also sets DialogResult to true, which closes the dialog.
 */
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using static UI.LocalizationUI.UIElements;
using ReactiveUI;
using UI.ViewModels.TypeBrowser;
using UI.LocalizationUI;

namespace UI.Views.TypeBrowser;

public partial class NamespaceBrowserWindow : ReactiveWindow<NamespaceBrowserViewModel>
{
    public NamespaceBrowserWindow()
    {
        this.InitializeComponent();

        this.WhenActivated(d =>
        {
            this.BindCommand(this.ViewModel, vm => vm.OkCommand, v => v.OkButton).DisposeWith(d);
            // Every OK execution is mapped to true, because a modal window closes once
            // DialogResult is set.
            this.WhenAnyObservable(v => v.ViewModel.OkCommand)
               .Select(_ => true)
               .BindTo(this, v => v.DialogResult)
               .DisposeWith(d);

            this.BindInteraction(this.ViewModel, vm => vm.GetSelectedInteraction, SetSelectedNamespaces)
                .DisposeWith(d);

            this.Bind(this.ViewModel, vm => vm.SearchQuery, v => v.watermarkSearchBox.Text)
                .DisposeWith(d);

            this.OneWayBind(this.ViewModel, vm => vm.Namespaces, v => v.namespaceListBox.ItemsSource)
                .DisposeWith(d);
        });
    }

    private Task SetSelectedNamespaces(IInteractionContext<Unit, Unit> interaction)
    {
        // The cast expects every list item to be a string, and an empty selection yields an empty
        // array.
        this.ViewModel.SelectedNamespaces = this.namespaceListBox.SelectedItems.Cast<string>().ToArray();
        interaction.SetOutput(Unit.Default);

        return Task.CompletedTask;
    }
}
