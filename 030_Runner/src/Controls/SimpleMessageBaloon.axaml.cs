/*
 * Shows one chat message as a balloon bound to a SimpleMessageViewModel. On activation it binds
 * colours, tail transform, alignment, sender line, time, hyperlinks and body to the view model,
 * and all of these bindings are released together on deactivation. The text length, compared with
 * LargeMessageCharCount, picks one of two body setups: long text gets an expand button, and short
 * text is bound directly. A short SimpleMessage with a positive Timeout instead runs a per-second
 * countdown that rewrites the body. A view-model interaction lets the view model close the text
 * block's flyout.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using ReactiveUI;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessageModels;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.ViewModels.Messages;


namespace Runner.Controls
{
    public partial class SimpleMessageBaloon : ReactiveUserControl<SimpleMessageViewModel>
    {
        /// <summary>
        /// Pause between countdown ticks, in milliseconds.
        /// </summary>
        const int OneSecondDelay = 1000;
        /// <summary>
        /// Remaining-seconds value at which SourceMessage.Last is used instead of GetString.
        /// </summary>
        const int LastSecond = 1;

        public SimpleMessageBaloon()
        {
            InitializeComponent();
            // Every binding below is added to d, so all of them are disposed when the view
            // deactivates.
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.baloonBorder.Background,
                        (MessageSenderType sender) => ColorGetter.GetBackgroundBrushForMessage(sender))
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.baloonTail.Fill,
                        (MessageSenderType sender) => ColorGetter.GetBackgroundBrushForMessage(sender))
                    .DisposeWith(d);
                // The tail's render transform comes only from SenderType, just like its fill and
                // the panel alignment.
                this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.baloonTail.RenderTransform,
                        (MessageSenderType sender) => Runner.Converters.MessagePlacementConverter.GetScaleX(sender))
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.stackPanel.HorizontalAlignment,
                        (MessageSenderType sender) => Runner.Converters.MessagePlacementConverter.GetMessagePlacemnet(sender))
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.messageTimeTextBlock.Foreground,
                        (MessageSenderType sender) => ColorGetter.GetMessageInfoBrush(sender))
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.messageSenderTextBlock.Foreground,
                        (MessageSenderType sender) => ColorGetter.GetMessageInfoBrush(sender))
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, x => x.TimeMessage, v => v.messageTimeTextBlock.Text).DisposeWith(d);
                // The converters here read ViewModel.Message as well as the alias, so both the
                // sender text and its visibility depend on the whole message.
                this.OneWayBind(ViewModel, x => x.Message.SenderAlias, v => v.messageSenderTextBlock.Text,
                        (string alias) => MessageInfoDecorations.GetSenderName(alias, ViewModel.Message))
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, x => x.Message.SenderAlias, v => v.messageSenderTextBlock.IsVisible,
                    (string alias) => MessageInfoDecorations.GetSenderVisibility(alias, ViewModel.Message)).DisposeWith(d);
                this.OneWayBind(ViewModel, x => x.HasHyperlink, v => v.hyperlinkList.HasHyperlink).DisposeWith(d);
                this.OneWayBind(ViewModel, x => x.Hyperlinks, v => v.hyperlinkList.Hyperlinks).DisposeWith(d);
                // This is true only for a SimpleMessage with IsSelectFile set; any other message,
                // or null, gives false.
                this.OneWayBind(ViewModel, x => x.Message,
                        v => v.BaloonTextBlock.IsOpenFileDialog,
                        (IMessage? message) => message is SimpleMessage messageWithFile && messageWithFile.IsSelectFile)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, x => x.Message, v => v.BaloonTextBlock.Message).DisposeWith(d);
                
                this.BindInteraction(ViewModel, vm => vm.CloseFlayoutMenuInteraction, 
                    CloseAllFlayoutMenuHandler).DisposeWith(d);
                
                // Only a length strictly below LargeMessageCharCount counts as small, so a text of
                // exactly that length takes the large path.
                if (ViewModel.TextMessage.Length < SimpleMessageViewModel.LargeMessageCharCount)
                {
                    SettingsViewSmallMessage(d);

                    // Returning here keeps the large-message bindings from also being applied.
                    return;
                }

                SettingsViewLargeMessage(d);
            });
        }

        private IObservable<Unit> CloseAllFlayoutMenuHandler(IInteractionContext<Unit, Unit> context)
        {
            // Runs on the main-thread scheduler because it touches the flyout control. The output
            // is set whether or not a flyout was open, so the interaction always completes.
            return Observable.Start(() =>
            {
                var flyout = BaloonTextBlock.Flyout;
                if (flyout is { IsOpen: true })
                {
                    BaloonTextBlock.Flyout.Hide();
                }
                
                context.SetOutput(Unit.Default);

            }, RxApp.MainThreadScheduler);
        }

        private void SettingsViewLargeMessage(CompositeDisposable d)
        {
            // When IsExpanded is true the block shows ShortMessage, and when it is false it shows
            // TextMessage.
            this.OneWayBind(ViewModel, vm => vm.IsExpanded, v => v.BaloonTextBlock.Text,
                (bool isExpanded) => isExpanded ? ViewModel.ShortMessage : ViewModel.TextMessage).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsExpanded, v => v.BaloonTextBlock.IsExpanded).DisposeWith(d);
            // The button is made visible only on this path; the small-message path hides it.
            expandButton.IsVisible = true;
            this.OneWayBind(ViewModel, vm => vm.ButtonText, v => v.expandButton.Content)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.ChangeExpandCommand, v => v.expandButton).DisposeWith(d);
        }

        private void SettingsViewSmallMessage(CompositeDisposable d)
        {
            expandButton.IsVisible = false;

            var m = ViewModel?.Message;

            // Only a SimpleMessage with a positive Timeout gets the countdown, and in that case
            // the TextMessage binding at the end is skipped.
            if (m is SimpleMessage { Timeout: > 0 } simpleMessage)
            {
                // The scheduled countdown is not added to d, so deactivation does not stop it;
                // only the loop condition ends it.
                Scheduler.Schedule(RxApp.MainThreadScheduler, async () =>
                {
                    // A missing view model counts as a disabled timer.
                    bool timerEnabled = ViewModel?.TimerEnabled ?? false;

                    // The deadline is the message's DateTime plus Timeout seconds: a message
                    // stamped T with Timeout 10 ends at T+10s.
                    DateTime finishDateTime = simpleMessage.DateTime.AddSeconds(simpleMessage.Timeout);

                    int countSecond;
                    
                    do
                    {
                        string source = string.Empty;
                        // The cast truncates toward zero, so 9.7 seconds left gives 9 and 0.4
                        // seconds past the deadline still gives 0.
                        countSecond = (int)(finishDateTime - DateTime.Now).TotalSeconds;
                        if (countSecond == LastSecond)
                        {
                            source = simpleMessage.SourceMessage.Last;
                        }
                        else
                        {
                            source = simpleMessage.SourceMessage.GetString(countSecond);
                        }
                        
                        // The chosen source is a format string whose {0} receives the remaining
                        // seconds.
                        var messageContent = string.Format(source, countSecond);
                        
                        changeMessageContent(messageContent);

                        await Task.Delay(OneSecondDelay);

                        // TimerEnabled is re-read after each delay. The loop stops once
                        // countSecond is negative or the timer is off, and the non-short-circuit &
                        // evaluates both sides.
                        timerEnabled = ViewModel?.TimerEnabled ?? false;

                    } while (countSecond >= 0 & timerEnabled);

                    // After the loop the text returns to the full-timeout string; with Timeout 10
                    // this is GetString(10) formatted with 10.
                    var text = string.Format(simpleMessage.SourceMessage.GetString(simpleMessage.Timeout), simpleMessage.Timeout);

                    changeMessageContent(text);

                    // Each update replaces the first content item with a Small-styled item and
                    // also sets Text, so AllContent must already hold at least one item.
                    void changeMessageContent(string messageContent)
                    {
                        BaloonTextBlock.Message.AllContent[0] =
                            new StylizedTextContent(messageContent) { Style = StylizedTextType.Small };
                        BaloonTextBlock.Text = messageContent;
                    }
                });
                
                return;
            }

            this.OneWayBind(ViewModel, vm => vm.TextMessage, v => v.BaloonTextBlock.Text).DisposeWith(d);
        }
    }
}
