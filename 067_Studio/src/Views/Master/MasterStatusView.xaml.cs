/*
 * Binds the master connection status dialog to its view model: it shows the server address and
 * user name read-only, and binds three buttons to the disconnect,
 * disconnect-and-set-new-connection and cancel commands. It also answers the view model's
 * disconnect interaction with a modal message box.
 */
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.ViewModels.Master;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using UI;
using UI.Windows;

namespace Studio.Views.Master;

public partial class MasterStatusView
{
    public MasterStatusView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.ServerAddress, v => v.ServerAddressTextBlock.Text)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.UserName, v => v.UserNameTextBlock.Text)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.DisconnectAndClose, v => v.DisconnectButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.DisconnectAndSetNewConnection, v => v.SetNewConnectionButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.CancelCommand, v => v.CancelButton)
                .DisposeWith(d);
            // Only while the view is active does this handler answer the interaction; it is
            // released with the other bindings.
            this.BindInteraction(ViewModel, vm => vm.ShowDisconnectMessageInteraction, ShowDisconnectMessageHandler)
                .DisposeWith(d);
        });
    }

    private IObservable<Unit> ShowDisconnectMessageHandler(IInteractionContext<Unit, Unit> interaction)
    {
        // Runs on the main-thread scheduler because the box is owned by the window. SetOutput is
        // called after the user closes it, so the view model's handling waits for that dismissal.
        return Observable.Start(() =>
        {
            MessageBoxes.Show(this.GetWindow(), Messages.MessageBox_MasterConnection_Disconnected, Messages.MessageBox_MasterConnection_Title, MessageBoxButton.OK);
            interaction.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }
}
