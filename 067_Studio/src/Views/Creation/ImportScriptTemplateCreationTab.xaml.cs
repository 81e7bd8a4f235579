/*
 * Binds a template-picker view model to a WPF tab (name filter, template grid and its selection,
 * directory path and file name) and shows a busy overlay while templates reload or while the
 * master connection is down. Two shared streams, for reload state and for connection state, drive
 * both the overlay's visibility and its message. Every binding is made on activation and disposed
 * on deactivation.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.ViewModels.Creation;

namespace Studio.Views.Creation;

public partial class ImportScriptTemplateCreationTab : ReactiveUserControl<ImportScriptTemplateCreationTabViewModel>
{
    private readonly IObservable<bool> _isReloadingObservable;
    private readonly IObservable<bool> _isConnectedObservable;
    
    public ImportScriptTemplateCreationTab()
    {
        InitializeComponent();

        // Replay(1) with RefCount lets the three bindings below share one subscription, and each
        // new subscriber gets the latest value at once.
        _isReloadingObservable = this
            .WhenAnyObservable(v => v.ViewModel!.ReloadCommand.IsExecuting)
            .Replay(1)
            .RefCount();

        _isConnectedObservable = this
            .WhenAnyValue(v => v.ViewModel!.IsConnectedToMaster)
            .Replay(1)
            .RefCount();

        this.WhenActivated(d =>
        {
            this.Bind(ViewModel, vm => vm.NameFilter, v => v.scriptNameFilterTextBox.Text)
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, vm => vm.Templates, v => v.scriptDataGrid.ItemsSource)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.SelectedScriptTemplate, v => v.scriptDataGrid.SelectedItem)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.ScriptDirectoryPath, v => v.scriptDirectoryPathTextBox.Text)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.ScriptName, v => v.fileNameTextBox.Text)
                .DisposeWith(d);

            // Read-only state and the directory picker come from the host view model, not from
            // this tab's own view model.
            this.OneWayBind(ViewModel, vm => vm!.HostViewModel!.IsDirectoryPathReadOnly,
                    v => v.scriptDirectoryPathTextBox.IsReadOnly)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm!.HostViewModel!.SelectDirectoryCommand,
                    v => v.selectDirectoryButton)
                .DisposeWith(d);

            
            // The overlay is visible when reloading or disconnected. For example, not reloading
            // and connected gives false, so it is Collapsed; disconnected gives Visible.
            _isReloadingObservable.CombineLatest(_isConnectedObservable, (isReloading, isConnected) => isReloading || !isConnected)
                .Select(x => x ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed)
                .BindTo(this, v => v.busyIndicator.Visibility)
                .DisposeWith(d);
                
            // Text changes only when a reload starts or the connection drops. Otherwise the
            // overlay keeps its last message.
            Observable.Merge(
                    _isReloadingObservable.Where(isReloading => isReloading)
                        .Select(_ => Studio.LocalizationUI.UIElements.FileCreationWindow_LoadingTemplates),
                    _isConnectedObservable.Where(isConnected => !isConnected)
                        .Select(_ => Studio.LocalizationUI.UIElements.FileCreationWindow_NotConnectedToMaster))
                .BindTo(this, v => v.busyIndicator.busyIndicatorTextBlock.Text)
                .DisposeWith(d);

            // This emits only Visible, so hiding the overlay comes from the combined binding
            // above.
            Observable.Merge(
                    _isReloadingObservable.Where(isReloading => isReloading)
                        .Select(_ => System.Windows.Visibility.Visible),
                    _isConnectedObservable.Where(isConnected => !isConnected)
                        .Select(_ => System.Windows.Visibility.Visible))
                .BindTo(this, v => v.busyIndicator.Visibility)
                .DisposeWith(d);
        });
    }
}
