/*
 * Renders a chat balloon whose message body sits behind an expander, styled by who sent it. When
 * the control is activated, it binds the view model's sender type to colors, tail direction and
 * alignment, and binds the sender name, expander state, header texts and full log content. It also
 * pushes time and text updates onto the UI thread and hooks pointer enter and exit on the stack
 * panel to show or hide a copy overlay. The view model can ask the view to close any open flyouts
 * through an interaction.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using Runner.Converters;
using Runner.Core.ViewModels.Messages;
using ReactiveUI;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Statuses;
using TaskStatus = Runner.Core.Statuses.TaskStatus;

namespace Runner.Controls
{
    public partial class MessageWithHiddenContentBaloon : ReactiveUserControl<MessageWithHiddenContentViewModel>
    {
        public MessageWithHiddenContentBaloon()
        {
            // Must run before the activation block, because the block's lambdas use the named
            // controls that this call sets up.
            this.InitializeComponent();

            // Everything registered here is added to d, so it is disposed when the control
            // deactivates and registered again on the next activation.
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel,
                        vm => vm.SenderType,
                        v => v.baloonBorder.Background,
                        sender => ColorGetter.GetBackgroundBrushForMessage(sender))
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.SenderType,
                        v => v.baloonTail.Fill,
                        sender => ColorGetter.GetBackgroundBrushForMessage(sender))
                    .DisposeWith(d);

                // The tail's scale transform and the stack panel's alignment both come from the
                // sender type, so the side the balloon sits on and the way its tail points change
                // together.
                this.OneWayBind(ViewModel,
                        vm => vm.SenderType,
                        v => v.baloonTail.RenderTransform,
                        sender => MessagePlacementConverter.GetScaleX(sender))
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.SenderType,
                        v => v.stackPanel.HorizontalAlignment,
                        sender => MessagePlacementConverter.GetMessagePlacemnet(sender))
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.SenderType,
                        v => v.messageTimeTextBlock.Foreground,
                        sender => ColorGetter.GetMessageInfoBrush(sender))
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.SenderType,
                        v => v.messageSenderTextBlock.Foreground,
                        sender => ColorGetter.GetMessageInfoBrush(sender))
                    .DisposeWith(d);

                // The converter reads ViewModel!.Message as well as the alias, so a view model
                // must be set whenever the alias changes.
                this.OneWayBind(ViewModel,
                        x => x.Message.SenderAlias,
                        v => v.messageSenderTextBlock.Text,
                        alias => MessageInfoDecorations.GetSenderName(alias, ViewModel!.Message))
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        x => x.Message.SenderAlias,
                        v => v.messageSenderTextBlock.IsVisible,
                        alias => MessageInfoDecorations.GetSenderVisibility(alias, ViewModel!.Message))
                    .DisposeWith(d);

                // Bind is two-way, so when the user opens or collapses the expander, IsExpanded is
                // written back to the view model.
                this.Bind(ViewModel,
                        vm => vm.IsExpanded,
                        v => v.expander.IsExpanded)
                    .DisposeWith(d);

                this.Bind(ViewModel,
                        vm => vm.ExpanderHeaderText,
                        v => v.expanderHeader.Text)
                    .DisposeWith(d);

                this.Bind(ViewModel,
                        vm => vm.TextAboveExpanderHeader,
                        v => v.textAboveExpander.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.IsVisibleHeader,
                        v => v.textAboveExpander.IsVisible)
                    .DisposeWith(d);

                // Wires the view model's close request to CloseAllFlayoutMenuHandler for as long
                // as the control stays active.
                this.BindInteraction(ViewModel,
                        vm => vm.CloseFlayoutMenuInteraction,
                        CloseAllFlayoutMenuHandler)
                    .DisposeWith(d);

                // WhenAnyValue emits the current value first and then each change; ObserveOn makes
                // the TextBlock setter run on the UI thread, whichever thread raised the change.
                ViewModel
                    .WhenAnyValue(x => x.TimeMessage)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(message => messageTimeTextBlock.Text = message)
                    .DisposeWith(d);

                ViewModel
                    .WhenAnyValue(x => x.TextMessage)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(message => baloonTextBlock.Text = message)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.FullLogContent,
                        v => v.CopyMessageLayout.FullLog)
                    .DisposeWith(d);

                // With Direct routing, only events raised on stackPanel itself reach these
                // handlers.
                stackPanel.AddHandler(
                    InputElement.PointerEnteredEvent,
                    PointerEnteredHandler,
                    RoutingStrategies.Direct);

                stackPanel.AddHandler(
                    InputElement.PointerExitedEvent,
                    PointerExitedHandler,
                    RoutingStrategies.Direct);
            });
        }

        /// <summary>
        /// Runs on the main-thread scheduler because flyouts are UI objects. It hides only the
        /// flyouts that are open, then sets the output so the interaction counts as handled.
        /// </summary>
        private IObservable<Unit> CloseAllFlayoutMenuHandler(IInteractionContext<Unit, Unit> context)
        {
            return Observable.Start(() =>
            {
                if (textAboveExpander.Flyout is {IsOpen: true})
                    textAboveExpander.Flyout.Hide();

                if (baloonTextBlock.Flyout is {IsOpen: true})
                    baloonTextBlock.Flyout.Hide();

                context.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        private void PointerExitedHandler(object? sender, PointerEventArgs e)
        {
            // Hides the overlay whenever the pointer leaves, whatever the task status or
            // CopyEnabled is.
            CopyMessageLayout.IsVisible = false;
        }
        private void PointerEnteredHandler(object? sender, PointerEventArgs e)
        {
            // With no view model, or a task status of Complete or Error, the overlay stays as it
            // is; otherwise its visibility follows CopyEnabled, which can also hide it.
            if(ViewModel == null || ViewModel.ContactTaskStatus is TaskStatus.Complete or TaskStatus.Error)
                return;
            
            CopyMessageLayout.IsVisible = ViewModel.CopyEnabled;
        }
    }
}
