using VALVINOR.Master;
using VALVINOR.Master.Enum;
using ReactiveUI;
using Splat;
using Studio.ViewModels.Master;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI;
using UI.Windows;

namespace Studio.Views.Master
{
    public partial class MasterConnectPanelView : ReactiveUserControl<MasterConnectPanelViewModel>
    {
        public MasterConnectPanelView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                this
                    .OneWayBind(this.ViewModel, vm => vm.Collection.Count, v => v.savedConnectionsTextBlock.Text,
                        count =>
                        {
                            // With no saved connections the title shows without a count, e.g. 3
                            // saved connections gives "Title (3)" but 0 gives just "Title".
                            return count > 0
                                ? $"{LocalizationUI.UIElements.MasterConnectPanel_TitleSaveConnections} ({count})"
                                : LocalizationUI.UIElements.MasterConnectPanel_TitleSaveConnections;
                        })
                    .DisposeWith(d);

                // Inputs are editable only while not connected, so address, user and password
                // cannot change during or after a connection.
                var canInteract = this.WhenAnyValue(x => x.ViewModel!.Status,
                        status => status is ConnectionStatus.NotConnected)
                    .ObserveOnDispatcher();

                this
                    .Bind(this.ViewModel, vm => vm.ServerAddress, v => v.ServerAddressTextBox.Text)
                    .DisposeWith(d);

                canInteract
                    .BindTo(this, v => v.ServerAddressTextBox.IsEnabled)
                    .DisposeWith(d);

                this
                    .Bind(this.ViewModel, vm => vm.UserName, v => v.UserNameTextBox.Text)
                    .DisposeWith(d);

                canInteract
                    .BindTo(this, v => v.UserNameTextBox.IsEnabled)
                    .DisposeWith(d);

                // PasswordBox.Password is not a dependency property, so the binding needs
                // PasswordChanged as an explicit signal to push view changes to the view model.
                var passwordTextBoxChanges = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                    handler => this.PasswordTextBox.PasswordChanged += handler,
                    handler => this.PasswordTextBox.PasswordChanged -= handler);

                this
                    .Bind(this.ViewModel, vm => vm.Password, v => v.PasswordTextBox.Password, passwordTextBoxChanges)
                    .DisposeWith(d);

                canInteract
                    .BindTo(this, v => v.PasswordTextBox.IsEnabled)
                    .DisposeWith(d);

                this
                    .Bind(this.ViewModel, vm => vm.AutoConnectToMaster, v => v.AutoConnectToMasterCheckBox.IsChecked)
                    .DisposeWith(d);

                // The checkbox is locked only while Connect is running, unlike the text boxes,
                // which follow the connection status.
                this
                    .WhenAnyObservable(v => v.ViewModel!.Connect.IsExecuting)
                    .Select(isConnecting => isConnecting == false)
                    .BindTo(this, v => v.AutoConnectToMasterCheckBox.IsEnabled)
                    .DisposeWith(d);

                this
                    .BindCommand(this.ViewModel, vm => vm.RemoveCredentials, v => v.RemoveCredentialsButton)
                    .DisposeWith(d);
                this
                    .WhenAnyValue(v => v.ViewModel!.Status, isConnecting=> isConnecting is ConnectionStatus.NotConnected)
                    .BindTo(this, v => v.RemoveCredentialsButton.IsEnabled)
                    .DisposeWith(d);

                this
                    .BindCommand(this.ViewModel, vm => vm.Connect, v => v.ConnectButton)
                    .DisposeWith(d);

                // Fires once per successful Connect result, so the message box and close run only
                // after the command completes without error; a faulted Connect produces no value
                // here.
                this
                    .WhenAnyObservable(v => v.ViewModel!.Connect)
                    .Subscribe(_ =>
                    {
                        // The null-forgiving operator assumes the control is hosted in a window
                        // while activated; outside one this throws when Close is called.
                        var window = this.GetWindow()!;

                        ShowMessage(window, LocalizationUI.Messages.MessageBox_MasterConnection_Connected);
                        window.Close();
                    })
                    .DisposeWith(d);

                // Saved state switches the toggleable host to its secondary content.
                this
                    .OneWayBind(this.ViewModel, vm => vm.IsSaved, v => v.toggleableViewHostContent.IsSecondaryContentActive)
                    .DisposeWith(d);

                this
                    .OneWayBind(this.ViewModel, vm => vm.Collection, v => v.connections.ItemsSource)
                    .DisposeWith(d);

                this
                    .Bind(this.ViewModel, vm => vm.SelectedCredentials, v => v.connections.SelectedItem)
                    .DisposeWith(d);

                this
                    .BindCommand(this.ViewModel, vm => vm.CancelCommand, v => v.CancelButton)
                    .DisposeWith(d);

                this
                    .BindCommand(this.ViewModel, vm => vm.SaveCredentialsCommand, v => v.save)
                    .DisposeWith(d);

                this
                    .BindInteraction(this.ViewModel, vm => vm.CreateMasterConnectShowDialog, CreateNewCredentialHandler)
                    .DisposeWith(d);

                // Enter in any of the three input boxes runs Connect; InvokeCommand skips the
                // value when Connect cannot execute, so repeated Enter presses during a connection
                // do nothing.
                Observable
                    .Merge(
                        RxApp.TaskpoolScheduler,
                        ServerAddressTextBox.Events().KeyDown,
                        UserNameTextBox.Events().KeyDown,
                        PasswordTextBox.Events().KeyDown)
                    .Where(e => e.Key is Key.Return)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel!.Connect)
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// Pushes the password to the view model even when the reactive binding is not active, as
        /// long as a view model is set.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel is not null)
            {
                ViewModel.Password = PasswordTextBox.Password;
            }
        }

        private static void ShowMessage(Window window, string message)
        {
            MessageBoxes.Show(
                window,
                message,
                LocalizationUI.Messages.MessageBox_MasterConnection_Title,
                MessageBoxButton.OK);
        }

        private IObservable<Unit> CreateNewCredentialHandler(IInteractionContext<Unit, string> interaction)
        {
            // Runs on the main thread scheduler because the name dialog is a WPF window and must
            // be created and shown on the dispatcher thread.
            return Observable.Start(() =>
            {
                MasterConnectNameViewModel viewModel = new();

                MasterConnectNameView view = new()
                {
                    Owner = this.GetWindow(),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    ViewModel = viewModel
                };
                view.ShowDialog();

                // DialogResult is null or false when the dialog is closed or cancelled; both map
                // to an empty name, which the view model receives instead of an error.
                if (view.DialogResult is not null && view.DialogResult.Value)
                {
                    interaction.SetOutput(viewModel.Name);
                }
                else
                {
                    interaction.SetOutput(string.Empty);
                }
            }, RxApp.MainThreadScheduler);
        }
    }
}
