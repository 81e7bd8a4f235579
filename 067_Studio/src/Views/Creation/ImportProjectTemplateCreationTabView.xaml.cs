/*
 * Connects the template-import tab's controls to its view model while the view is active, and
 * drives a busy overlay from two shared streams: whether the reload command is running, and
 * whether the view model reports a connection to master. The overlay's visibility and message both
 * come from these streams, and every binding is disposed when the view deactivates.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.ViewModels.Creation;

namespace Studio.Views.Creation;

public partial class ImportProjectTemplateCreationTabView : ReactiveUserControl<ImportProjectTemplateCreationTabViewModel>
{
    private readonly IObservable<bool> _isReloadingObservable;
    private readonly IObservable<bool> _isConnectedObservable;

    public ImportProjectTemplateCreationTabView()
    {
        InitializeComponent();

        // Replay(1).RefCount() lets the three pipelines below share one upstream subscription and
        // gives each new subscriber the latest value; the shared subscription ends once all of
        // them are disposed on deactivation.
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
            this.Bind(ViewModel, vm => vm.NameFilter, v => v.projectNameFilterTextBox.Text)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.Projects, v => v.projectsDataGrid.ItemsSource)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.SelectedProject, v => v.projectsDataGrid.SelectedItem)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.DirectoryPath, v => v.projectDirectoryPathTextBox.Text)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.HostViewModel.IsDirectoryPathReadOnly, v => v.projectDirectoryPathTextBox.IsReadOnly)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.HostViewModel.SelectDirectoryCommand, v => v.selectDirectoryButton)
                .DisposeWith(d);

            // CombineLatest emits only after both streams have emitted. With reloading false and
            // connected true the result is false, so the overlay is Hidden; either reloading or
            // being disconnected makes it Visible.
            _isReloadingObservable
                .CombineLatest(_isConnectedObservable,
                               (isReloading, isConnected) => isReloading || !isConnected)
                .Select(x => x ? Visibility.Visible : Visibility.Hidden)
                .BindTo(this, v => v.busyIndicator.Visibility)
                .DisposeWith(d);

            // Only a reload starting or the connection dropping sets the message; if both occur,
            // the text from the later emission stays shown.
            _isReloadingObservable
                .Where(isReloading => isReloading)
                .Select(_ => UIElements.FileCreationWindow_LoadingTemplates)
                .Merge(_isConnectedObservable
                    .Where(isConnected => !isConnected)
                    .Select(_ => UIElements.FileCreationWindow_NotConnectedToMaster))
                .BindTo(this, v => v.busyIndicator.busyIndicatorTextBlock.Text)
                .DisposeWith(d);

            // Emits only Visible and never Hidden, so hiding comes solely from the combined
            // binding above.
            _isReloadingObservable
                .Where(isReloading => isReloading)
                .Select(_ => Visibility.Visible)
                .Merge(_isConnectedObservable
                    .Where(isConnected => !isConnected)
                    .Select(_ => Visibility.Visible))
                .BindTo(this, v => v.busyIndicator.Visibility)
                .DisposeWith(d);
        });
    }
}
