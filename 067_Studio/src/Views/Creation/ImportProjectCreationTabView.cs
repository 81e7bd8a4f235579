/*
 * Connects the import-project tab to its view model. On activation it binds the filter text,
 * project list, selection and directory path, and shows a busy overlay while the reload command
 * runs or the master connection is down. Two shared observables drive both the overlay's
 * visibility and its message, and every binding is disposed on deactivation.
 */
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.ViewModels.Creation;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;

namespace Studio.Views.Creation
{
    [SingleInstanceView]
    public partial class ImportProjectCreationTabView : ReactiveUserControl<ImportProjectCreationTabViewModel>
    {
        /// <summary>
        /// Replay(1).RefCount() lets the subscriptions below share one upstream subscription and
        /// gives each late subscriber the latest value, so every binding starts from the current
        /// state.
        /// </summary>
        private readonly IObservable<bool> _isReloadingObservable;
        private readonly IObservable<bool> _isConnectedObservable;

        public ImportProjectCreationTabView()
        {
            // Creates the named controls that the activation bindings target.
            InitializeComponent();

            // Is reloading -> true
            _isReloadingObservable = this.WhenAnyObservable(v => v.ViewModel.ReloadCommand.IsExecuting).Replay(1).RefCount();

            // Is connected -> true
            _isConnectedObservable = this.WhenAnyValue(v => v.ViewModel!.IsConnectedToMaster).Replay(1).RefCount();

            // Activation
            this.WhenActivated(d =>
            {
                this.Bind(ViewModel, vm => vm.NameFilter, v => v.projectNameFilterTextBox.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Projects, v => v.projectsDataGrid.ItemsSource).DisposeWith(d);
                // Two-way, so picking a grid row sets SelectedProject, and a project set in the
                // view model highlights its row.
                this.Bind(ViewModel, vm => vm.SelectedProject, v => v.projectsDataGrid.SelectedItem).DisposeWith(d);
                this.Bind(ViewModel, vm => vm.DirectoryPath, v => v.projectDirectoryPathTextBox.Text).DisposeWith(d);

                // Both the read-only state and the Select button come from the host view model, so
                // the host decides how the path may be changed.
                this.OneWayBind(ViewModel, vm => vm.HostViewModel.IsDirectoryPathReadOnly, v => v.projectDirectoryPathTextBox.IsReadOnly).DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.HostViewModel.SelectDirectoryCommand, v => v.selectDirectoryButton).DisposeWith(d);

                // Show busy indicator if either reloading or not connected
                _isReloadingObservable.CombineLatest(_isConnectedObservable, (isReloading, isConnected) => isReloading || !isConnected)
                    .Select(x => x ? Visibility.Visible : Visibility.Collapsed)
                    .BindTo(this, v => v.busyIndicator.Visibility)
                    .DisposeWith(d);

                // Update busy indicator texts
                _isReloadingObservable
                    .Where(isReloading => isReloading)
                    .Select(_ => UIElements.FileCreationWindow_LoadingTemplates)
                    .Merge(
                        _isConnectedObservable
                            .Where(isConnected => !isConnected)
                            .Select(_ => UIElements.FileCreationWindow_NotConnectedToMaster))
                    .BindTo(this, v => v.busyIndicator.busyIndicatorTextBlock.Text)
                    .DisposeWith(d);

                // Sets the overlay to Visible when a reload starts or the connection drops, and
                // emits nothing when either clears, so hiding is left to the combined binding.
                _isReloadingObservable
                    .Where(isReloading => isReloading)
                    .Select(_ => Visibility.Visible)
                    .Merge(
                        _isConnectedObservable
                            .Where(isConnected => !isConnected)
                            .Select(_ => Visibility.Visible)
                    ).BindTo(this, v => v.busyIndicator.Visibility)
                    .DisposeWith(d);
            });
        }
    }
}
