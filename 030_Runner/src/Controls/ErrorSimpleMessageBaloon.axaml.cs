/*
 * Shows an error message as a chat balloon driven by an ErrorSimpleMessageViewModel. The
 * constructor locates the named controls first, and each activation then binds them to the view
 * model. The sender type sets the alignment, the tail flip and the info text colours, and the
 * alias sets the sender name and its visibility. A handler for the view model's close interaction
 * hides the text flyout. The text length picks one of two layouts: a plain one, or an expandable
 * one with a toggle button.
 */
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using Runner.Converters;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.ViewModels.Messages;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;

namespace Runner.Controls;

public class ErrorSimpleMessageBaloon : ReactiveUserControl<ErrorSimpleMessageViewModel>
{
    internal StackPanel stackPanel;
    internal BaloonText baloonTextBlock;
    internal TextBlock messageTimeTextBlock;
    internal TextBlock messageSenderTextBlock;
    internal Button expandButton;
    internal HyperlinkList hyperlinkList;
    internal Avalonia.Controls.Shapes.Path baloonTail;

    public ErrorSimpleMessageBaloon()
    {
        InitializeComponent();
        // Every binding is added to d, so all of them are disposed when the control deactivates.
        // The short-or-long choice below is made once per activation. A text whose length changes
        // afterwards keeps the layout already chosen.
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.stackPanel.HorizontalAlignment,
                                sender => MessagePlacementConverter.GetMessagePlacemnet(sender))
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.messageTimeTextBlock.Foreground,
                                sender => ColorGetter.GetMessageInfoBrush(sender))
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.messageSenderTextBlock.Foreground,
                                sender => ColorGetter.GetMessageInfoBrush(sender))
                .DisposeWith(d);
            this.OneWayBind(ViewModel, x => x.TimeMessage, v => v.messageTimeTextBlock.Text).DisposeWith(d);
            // The converter also reads ViewModel.Message directly, so the name it produces depends
            // on the whole message at the moment the alias changes.
            this.OneWayBind(ViewModel, x => x.Message.SenderAlias, v => v.messageSenderTextBlock.Text,
                                alias => MessageInfoDecorations.GetSenderName(alias, ViewModel.Message))
                .DisposeWith(d);
            this.OneWayBind(ViewModel, x => x.Message.SenderAlias, v => v.messageSenderTextBlock.IsVisible,
                                alias => MessageInfoDecorations.GetSenderVisibility(alias, ViewModel.Message))
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.baloonTail.RenderTransform,
                                sender => MessagePlacementConverter.GetScaleX(sender))
                .DisposeWith(d);

            this.OneWayBind(ViewModel, x => x.HasHyperlink, v => v.hyperlinkList.HasHyperlink).DisposeWith(d);
            this.OneWayBind(ViewModel, x => x.Hyperlinks, v => v.hyperlinkList.Hyperlinks).DisposeWith(d);
            this.BindInteraction(ViewModel,
                                vm => vm.CloseFlayoutMenuInteraction,
                                CloseAllFlayoutMenuHandler).DisposeWith(d);
            // Lengths strictly below LargeMessageCharCount take the small layout; a length equal
            // to it already counts as large. This line assumes ViewModel is set by the time of
            // activation.
            if (ViewModel.TextMessage.Length < SimpleMessageViewModel.LargeMessageCharCount)
            {
                SettingsViewSmallMessage(d);
                return;
            }

            SettingsViewLargeMessage(d);
        });
    }

    private IObservable<System.Reactive.Unit> CloseAllFlayoutMenuHandler(IInteractionContext<System.Reactive.Unit, System.Reactive.Unit> context)
    {
        // Runs on the main-thread scheduler because it touches the flyout, a UI object. The output
        // is set whether or not a flyout was open, so the interaction always completes.
        return Observable.Start(() =>
        {
            var flayout = baloonTextBlock.Flyout;
            if (flayout is not null && flayout!.IsOpen)
            {
                baloonTextBlock.Flyout.Hide();
            }
            context.SetOutput(System.Reactive.Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

    private void SettingsViewLargeMessage(System.Reactive.Disposables.CompositeDisposable d)
    {
        // Each IsExpanded change swaps the text between ShortMessage and TextMessage, reading both
        // from ViewModel at that moment.
        this.OneWayBind(ViewModel, vm => vm.IsExpanded, v => v.baloonTextBlock.Text,
                            isExpanded => isExpanded
                                ? ViewModel.ShortMessage
                                : ViewModel.TextMessage)
            .DisposeWith(d);
        // Visibility is assigned once instead of bound, because it follows only from the length
        // check made at activation.
        expandButton.IsVisible = true;
        this.OneWayBind(ViewModel, vm => vm.ButtonText, v => v.expandButton.Content).DisposeWith(d);
        this.BindCommand(ViewModel, vm => vm.ChangeExpandCommand, v => v.expandButton).DisposeWith(d);
    }

    private void SettingsViewSmallMessage(System.Reactive.Disposables.CompositeDisposable d)
    {
        expandButton.IsVisible = false;

        this.OneWayBind(ViewModel, vm => vm.TextMessage, v => v.baloonTextBlock.Text).DisposeWith(d);
    }

    /// <summary>
    /// Each field is looked up by name in this control's name scope. If no scope is found, or a
    /// name is absent, that field stays null.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        stackPanel = this.FindNameScope()?.Find<StackPanel>("stackPanel");
        baloonTextBlock = this.FindNameScope()?.Find<BaloonText>("baloonTextBlock");
        messageTimeTextBlock = this.FindNameScope()?.Find<TextBlock>("messageTimeTextBlock");
        messageSenderTextBlock = this.FindNameScope()?.Find<TextBlock>("messageSenderTextBlock");
        expandButton = this.FindNameScope()?.Find<Button>("expandButton");
        hyperlinkList = this.FindNameScope()?.Find<HyperlinkList>("hyperlinkList");
        baloonTail = this.FindNameScope()?.Find<Avalonia.Controls.Shapes.Path>("baloonTail");
    }
}
