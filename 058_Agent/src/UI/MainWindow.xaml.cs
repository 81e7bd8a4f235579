/*
 * Code-behind for a WPF window. It binds a ReactiveUI view model to the controls used to connect
 * to a SignalR hub with a connection URL and an agent id. All bindings and subscriptions are
 * created inside WhenActivated and tied to its disposable, so they last only while the view is
 * active. The view model's ConnectionStatus drives several things: whether the inputs can be
 * edited, the status colour and label, the connect button's caption, and which command the button
 * runs. The window also handles three view-model interactions: opening the settings window,
 * confirming application close, and reporting connection errors.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Robot.Core;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Agent.UI.Views;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Agent.Interactions;
using Agent.Logging;
using Agent.UI.ViewModels;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;


namespace Agent.UI
{
    /// <inheritdoc />
    public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
    {
        /// <summary>
        /// Background for an agent id that fails to parse. It is created once and reused by every
        /// validation pass instead of allocating a brush each time.
        /// </summary>
        private readonly Brush _brushToIncorrectUid = new SolidColorBrush(Color.FromRgb(255, 238, 238));

        /// <inheritdoc />
        public MainWindow()
        {
            this.InitializeComponent();
            // Everything added to d is disposed when the view deactivates, and the whole block
            // runs again on the next activation.
            this.WhenActivated(d =>
            {
                this.Events().MouseLeftButtonDown
                    .Subscribe(_ => this.DragMove())
                    .DisposeWith(d);

                // Hide only makes the window invisible, so the bindings below stay alive while it
                // is hidden.
                this.hideButton
                    .Events()
                    .Click
                    .Subscribe(_ => this.Hide())
                    .DisposeWith(d);

                // The URL and agent id fields can be edited only while the status is Disconnected.
                // Connecting, Connected and Reconnecting all map to false.
                IObservable<bool> viewIsEnabled = this
                    .WhenAnyValue(v => v.ViewModel.ConnectionStatus)
                    .Select(status => status == Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Disconnected);

                this.Bind(ViewModel, viewModel => viewModel.UserSettings.ConnectionUrl, view => view.ConnectionUrlTextBox.Text)
                    .DisposeWith(d);
                viewIsEnabled
                    .BindTo(this, view => view.ConnectionUrlTextBox.IsEnabled)
                    .DisposeWith(d);

                // Enter moves focus to the connect button and marks the key as handled so the text
                // box does no further processing. It then fires Connect; InvokeCommand runs the
                // command only when its CanExecute is currently true.
                ConnectionUrlTextBox
                    .Events()
                    .KeyDown
                    .Where(e => e.Key == Key.Enter)
                    .Do(_ => ConnectButton.Focus())
                    .Do(e => e.Handled = true)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.Connect)
                    .DisposeWith(d);

                this.Bind(ViewModel, viewModel => viewModel.UserSettings.AgentUid, view => view.AgentIdTextBox.Text)
                    .DisposeWith(d);

                // IdIncorrect is true for any text that is not a Guid, including null and empty
                // text. For example, "" fails TryParse and gives true.
                this.WhenAnyValue(v => v.ViewModel.UserSettings.AgentUid)
                    .Select(id =>
                    {
                        return !Guid.TryParse(id, out _);
                    })
                    .BindTo(ViewModel, vm => vm.IdIncorrect)
                    .DisposeWith(d);

                // Visual validation waits for 500 ms without typing. It runs on the main thread
                // scheduler because it sets control brushes, and DistinctUntilChanged skips
                // restyling when the settled text is unchanged.
                this.WhenAnyValue(v => v.AgentIdTextBox.Text)
                    .Throttle(TimeSpan.FromMilliseconds(500), RxApp.MainThreadScheduler)
                    .WhereNotNull()
                    .DistinctUntilChanged()
                    .Subscribe(id =>
                    {
                        // Empty text is styled as valid so a blank field does not look like an
                        // error, even though IdIncorrect above is still true for it.
                        if (string.IsNullOrEmpty(id) || Guid.TryParse(id, out _))
                        {
                            AgentIdTextBox.BorderBrush = Brushes.DarkGray;
                            AgentIdTextBox.Background = Brushes.White;
                        }
                        else
                        {
                            AgentIdTextBox.BorderBrush = Brushes.DarkRed;
                            AgentIdTextBox.Background = this._brushToIncorrectUid;
                        }
                    })
                    .DisposeWith(d);

                viewIsEnabled
                    .BindTo(this, view => view.AgentIdTextBox.IsEnabled)
                    .DisposeWith(d);


                // Same Enter handling as the URL box, so pressing Enter in either field starts a
                // connection.
                this.AgentIdTextBox
                    .Events()
                    .KeyDown
                    .Where(e => e.Key == Key.Enter)
                    .Do(_ => ConnectButton.Focus())
                    .Do(e => e.Handled = true)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.Connect)
                    .DisposeWith(d);
                // Two-way binding between the setting and the checkbox's nullable IsChecked.
                this.Bind(ViewModel, viewModel => viewModel.UserSettings.AutoConnect, view => view.AutoConnectCheckBox.IsChecked)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.OpenSettingsWindow, v => v.settingsButton)
                    .DisposeWith(d);

                // OpenSettings answers the view model's request to show the settings window.
                this.BindInteraction(ViewModel,
                        vm => vm.OpenSettingsWindowInteraction,
                        OpenSettings)
                    .DisposeWith(d);

                // Connecting and Reconnecting share the orange colour. An enum value outside the
                // four listed cases throws instead of falling back to a default brush.
                this.OneWayBind(ViewModel, vm => vm.ConnectionStatus, v => v.ConnectionStatusImage.Background,
                        status => status switch
                        {
                            Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected => new SolidColorBrush(Colors.Green),
                            Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connecting => new SolidColorBrush(Colors.DarkOrange),
                            Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Disconnected => new SolidColorBrush(Colors.Red),
                            Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Reconnecting => new SolidColorBrush(Colors.DarkOrange),
                            _ => throw new ArgumentOutOfRangeException(nameof(status))
                        })
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.ConnectionStatus, v => v.ConnectionStatusLabel.Content,
                    status => status switch {
                        Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected => Properties.Resources.SettingsWindow_ConnectionStatusLabel_Connected,
                        Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connecting => Properties.Resources.SettingsWindow_ConnectionStatusLabel_Connecting,
                        Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Disconnected => Properties.Resources.SettingsWindow_ConnectionStatusLabel_Disconnected,
                        Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Reconnecting => Properties.Resources.SettingsWindow_ConnectionStatusLabel_Reconnecting,
                        _ => throw new ArgumentOutOfRangeException(nameof(status))
                    })
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.AgentVersion, v => v.VersionLabel.Content)
                    .DisposeWith(d);

                // The caption follows the action the button will take: Cancel while Connecting,
                // Disconnect while Connected or Reconnecting, and Connect while Disconnected.
                this.OneWayBind(ViewModel, vm => vm.ConnectionStatus, v => v.ConnectButton.Content,
                    status => status switch {
                        Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected => Properties.Resources.SettingsWindow_ConnectButton_Disconnect,
                        Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connecting => Properties.Resources.SettingsWindow_ConnectButton_Cancel,
                        Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Disconnected => Properties.Resources.SettingsWindow_ConnectButton_Connect,
                        Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Reconnecting => Properties.Resources.SettingsWindow_ConnectButton_Disconnect,
                        _ => throw new ArgumentOutOfRangeException(nameof(status))
                    })
                    .DisposeWith(d);

                // Emits the Connect command each time its CanExecute reports true. SelectMany
                // pairs every CanExecute value with the command that produced it, so the result
                // can be filtered on the flag.
                IObservable<ReactiveCommand<Unit, Unit>> connect = this.WhenAnyValue(v => v.ViewModel.Connect)
                    .SelectMany(command => command.CanExecute, (command, canExecute) => (command, canExecute))
                    .Where(pair => pair.canExecute)
                    .Select(pair => pair.command);

                IObservable<ReactiveCommand<Unit, Unit>> cancelConnect = this.WhenAnyValue(v => v.ViewModel.CancelConnect)
                    .SelectMany(command => command.CanExecute, (command, canExecute) => (command, canExecute))
                    .Where(pair => pair.canExecute)
                    .Select(pair => pair.command);


                IObservable<ReactiveCommand<Unit, Unit>> disconnect = this.WhenAnyValue(v => v.ViewModel.Disconnect)
                    .SelectMany(command => command.CanExecute, (command, canExecute) => (command, canExecute))
                    .Where(pair => pair.canExecute)
                    .Select(pair => pair.command);


                // Placeholder that can never execute. It gives the button a disabled command until
                // one of the three real commands first becomes executable.
                ReactiveCommand<Unit, Unit> defaultCommandEmpty = ReactiveCommand.Create(() => { }, Observable.Return(false));

                this.BindCommand(ViewModel, vm => vm.CloseCommand, v => v.closeButton)
                    .DisposeWith(d);

                // The button's command becomes whichever of Connect, CancelConnect or Disconnect
                // most recently reported CanExecute true. For example, when the status moves from
                // Disconnected to Connecting and CancelConnect becomes executable, the button
                // switches to CancelConnect.
                connect.Merge(cancelConnect)
                    .Merge(disconnect)
                    .StartWith(defaultCommandEmpty)
                    .BindTo(this, v => v.ConnectButton.Command)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.LogViewModel, v => v.LogPanel.ViewModel)
                    .DisposeWith(d);

                // The view model uses this interaction to ask whether the application should
                // really close.
                this.BindInteraction(ViewModel,
                        vm => vm.CloseApplicationIneraction,
                        CloseApplicationHandle)
                    .DisposeWith(d);

                // The handler is registered on a shared interaction and removed on deactivation.
                // It runs on the UI thread because it may show a dialog owned by this window.
                MessageInteractions.ConnectionError.RegisterHandler(context =>
                        {
                            return Observable.Start(() =>
                            {
                                // With the ClickOnceRun feature on, the error is only logged as a
                                // warning and no dialog blocks the user. In both branches the
                                // output is then set, which completes the interaction.
                                if (RpaFeatureManager.Default.IsEnabled(CodeContractor.FeatureManagement.Features.ClickOnceRun))
                                {
                                    AgentLogger.Warning(context.Input);
                                }
                                else
                                {
                                    MessageBox.Show(this, context.Input, Properties.Resources.Warning);
                                }
                                context.SetOutput(Unit.Default);
                            },
                            RxApp.MainThreadScheduler);
                        })
                        .DisposeWith(d);

            });
        }

        /// <summary>
        /// Opens the settings window for the interaction. Without a view model it returns an empty
        /// sequence, shows nothing and never sets an output.
        /// </summary>
        private IObservable<Unit> OpenSettings(IInteractionContext<Unit,Unit> interaction)
        {
            if (ViewModel is null)
                return Observable.Empty<Unit>();

            Point position = this.PointToScreen(new Point(0, 0));
            // The settings view is owned by this window, has no chrome, cannot be resized and does
            // not appear in the taskbar. Its view model is built from the main view model's
            // UserSettings.
            SettingsView settingsWindow = new()
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.None,
                ViewModel = new SettingsViewModel(ViewModel.UserSettings)
            };
            // Runs when the settings window starts closing. It detaches itself first so it fires
            // only once for this window instance, then restores full opacity.
            void OnClosing(object sender, CancelEventArgs e)
            {
                ((SettingsView)sender).Closing -= OnClosing;
                this.UnBlurEffect();
            }
            settingsWindow.Closing += OnClosing;
            // Show is non-modal, so the interaction output is set right after the window opens,
            // not when it closes. The dimming is undone later by OnClosing.
            return Observable.Start(() =>
            {
                this.BlurEffect();
                settingsWindow.Show();
                interaction.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Asks for confirmation with a Yes/No box. Yes gives true, and any other result, including
        /// closing the box, gives false.
        /// </summary>
        public IObservable<Unit> CloseApplicationHandle(IInteractionContext<Unit, bool> interaction)
        {
            return Observable.Start(() =>
            {
                MessageBoxResult result = MessageBox.Show(Properties.Resources.MainWindow_CloseApplication_Message, Properties.Resources.MainWindow_CloseApplication_Title, MessageBoxButton.YesNo);
                interaction.SetOutput((result == MessageBoxResult.Yes));
            },
            RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Dims the window to half opacity while the settings window is open. UnBlurEffect restores
        /// it to 1.
        /// </summary>
        private void BlurEffect()
        {
            this.Opacity = 0.5;
        }
        private void UnBlurEffect()
        {
            this.Opacity = 1;
        }
    }
}
