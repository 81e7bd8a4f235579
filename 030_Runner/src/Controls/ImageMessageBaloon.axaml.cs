/*
 * Shows one image message as a chat balloon by binding its view-model to the controls declared in
 * the matching markup. Every binding is created inside WhenActivated and added to the same
 * disposable, so all of them are torn down together when the view deactivates. Colours, alignment
 * and the tail's transform follow the sender type. Text, time and sender name are shown as given,
 * and the image bytes become a bitmap.
 */
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Core.Models;
using Runner.Core.ViewModels.Messages;
using Runner.Converters;

namespace Runner.Controls;

public partial class ImageMessageBaloon : ReactiveUserControl<ImageMessageViewModel>
{
    public ImageMessageBaloon()
    {
        // Must run before the bindings, because they reach the named controls that this call
        // creates.
        this.InitializeComponent();
        this.WhenActivated(d =>
        {
            // The balloon body and its tail use the same brush converter, so they stay the same
            // colour.
            this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.baloonBorder.Background,
                   sender => ColorGetter.GetBackgroundBrushForMessage(sender))
               .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.baloonTail.Fill,
                   sender => ColorGetter.GetBackgroundBrushForMessage(sender))
               .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.stackPanel.HorizontalAlignment,
                    sender => MessagePlacementConverter.GetMessagePlacemnet(sender))
                    .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.baloonTail.RenderTransform,
                    sender => MessagePlacementConverter.GetScaleX(sender))
                    .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.messageTimeTextBlock.Foreground,
                   sender => ColorGetter.GetMessageInfoBrush(sender))
               .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.messageSenderTextBlock.Foreground,
                   sender => ColorGetter.GetMessageInfoBrush(sender))
               .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.TextMessage, v => v.baloonTextBlock.Text).DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.TimeMessage, v => v.messageTimeTextBlock.Text).DisposeWith(d);

            // The converter reads ViewModel.Message when a value arrives, not only the emitted
            // alias.
            this.OneWayBind(ViewModel, x => x.Message.SenderAlias, v => v.messageSenderTextBlock.Text,
                alias => MessageInfoDecorations.GetSenderName(alias, ViewModel.Message))
                .DisposeWith(d);

            this.OneWayBind(ViewModel, x => x.Message.SenderAlias, v => v.messageSenderTextBlock.IsVisible,
                alias => MessageInfoDecorations.GetSenderVisibility(alias, ViewModel.Message))
                .DisposeWith(d);

            // Each new byte array produces a fresh bitmap for the image source.
            this.OneWayBind(ViewModel, vm => vm.ImageBytes, v => v.image.Source, bytes => CreateImage(bytes)).DisposeWith(d);
        });     
    }

    private Bitmap? CreateImage(byte[]? bytes) => bytes.ConvertByteArrayToBitmap();
}
