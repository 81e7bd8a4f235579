/*
 * Hosts routed master connection views in one window, where the view model's Router picks the view
 * shown. The window resizes to fit the current view while keeping its centre in place. It shows a
 * busy indicator while the connect panel's Connect command runs, closes when the view model raises
 * its close interaction, and sends Escape key presses to the close command. Every subscription is
 * tied to window activation and disposed when the window deactivates.
 */
using ReactiveUI;
using Studio.ViewModels.Master;

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Windows.Input;
using System.Windows;

namespace Studio.Views.Master;

/// <summary>
/// Interaction logic for MasterConnectionHostWindow.xaml
/// </summary>
public partial class MasterConnectionHostWindow : ReactiveWindow<MasterConnectionHostViewModel>
{
    public MasterConnectionHostWindow()
    {
        InitializeComponent();

        // The busy text is set once here, outside activation, because it does not depend on the
        // view model.
        busyIndicator.busyIndicatorTextBlock.Text = LocalizationUI.UIElements.MasterConnectPanel_ConnectionUnderway;

        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel,
             vm => vm.Router,
             v => v.RoutedViewHost.Router)
                .DisposeWith(d);

            this.Events()
             .SizeChanged
             .Subscribe(vm =>
             {
                 if (Owner is not null &&
                     vm.NewSize != vm.PreviousSize)
                 {
                     // Shifting by half the size change keeps the centre fixed: shrinking from 900
                     // to 700 wide moves Left right by (900 - 700) / 2 = 100.
                     Left += (vm.PreviousSize.Width - vm.NewSize.Width) / 2;
                     Top += (vm.PreviousSize.Height - vm.NewSize.Height) / 2;

                     Focus();
                 }
             }).DisposeWith(d);

            this.WhenAnyObservable(v =>
                v.ViewModel.Router.CurrentViewModel)
             .WhereNotNull()
             .Subscribe(vm =>
             {
                 // Only the two known panel types change the size; any other routed view keeps the
                 // current size.
                 switch (vm)
                 {
                     case MasterConnectPanelViewModel:
                         Width = 900;
                         Height = 572;
                         break;

                     case MasterStatusViewModel:
                         Width = 700;
                         Height = 320;
                         break;
                 }
             }).DisposeWith(d);

            //Close window
            this.BindInteraction(ViewModel,
                 vm => vm.CloseWindowInteraction,
                 CloseWindowHandler)
             .DisposeWith(d);

            //Busy indicator
            this.WhenAnyObservable(v => v.ViewModel.Router.CurrentViewModel)
             .WhereNotNull()
             .Replay(1)
             .RefCount()
             .OfType<MasterConnectPanelViewModel>()
             .Replay(1)
             .RefCount()
             .Select(x => x.Connect.IsExecuting)
             .Switch()
             .Replay(1)
             .RefCount()
             .Select(x => x ? Visibility.Visible : Visibility.Collapsed)
             .BindTo(this, v => v.busyIndicator.Visibility)
             .DisposeWith(d);

            //Command on Escape key
            this.Events()
                .KeyDown
                .Where(args => args.Key == Key.Escape)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel.CloseWindowCommand)
                .DisposeWith(d);
        });
    }

    private IObservable<Unit> CloseWindowHandler(IInteractionContext<Unit,Unit> interaction) =>
        Observable.Start(() =>
        {
            Close();
            // Setting the output completes the interaction, so the view model waiting on it
            // continues after the window has closed.
            interaction.SetOutput(Unit.Default);

        }, RxApp.MainThreadScheduler);
}
