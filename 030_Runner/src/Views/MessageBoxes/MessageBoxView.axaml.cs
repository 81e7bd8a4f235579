/*
 * Shows a modal message window whose title, body text, icon and cancel-button visibility follow a
 * MessageBoxViewModel through one-way bindings. InitializeComponent looks up the named controls in
 * the constructor, before activation, so the Escape hot key and the bindings can reach them. On
 * activation, a MessageBoxDecorator adds the other buttons to the grid and darkens the owner
 * window. Closing the window removes that blackout, and a close not made by code records Cancel as
 * the result.
 */
using System.IO;
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Core.MessageBox;
using Runner.Core.Util;
using Runner.Core.ViewModels.MessageBoxes;

namespace Runner.Views.MessageBoxes;

public class MessageBoxView : ReactiveWindow<MessageBoxViewModel>
{
    internal TextBlock titleText;
    internal Button cancelButton;
    internal Image Image;
    internal TextBlock textBody;
    internal Grid buttonGrid;

    private static Bitmap GetBitmap(byte[] bytes)
    {
        // Null icon bytes give no bitmap, and a separate binding hides the Image in that case.
        return bytes == null ? null : new Bitmap(new MemoryStream(bytes));
    }

    public MessageBoxView()
    {
        this.InitializeComponent();
        // Pressing Escape invokes the cancel button.
        HotKeyManager.SetHotKey(cancelButton, new KeyGesture(Key.Escape));
        this.WhenActivated(d =>
        {
            var messageBoxDecorator = new MessageBoxDecorator(Close, ViewModel);

            this.OneWayBind(ViewModel, vm => vm.ButtonEnum,
                    v => v.cancelButton.IsVisible,
                    valueButtonEnum => valueButtonEnum == MessageBoxButtons.Cancel ||
                                       valueButtonEnum == MessageBoxButtons.OkCancel)
                .DisposeWith(d);
            cancelButton.Click += delegate {
                ViewModel.DialogResult = DialogResult.Cancel;
                Close();
            };
            this.OneWayBind(ViewModel, vm => vm.Text, v => v.textBody.Text)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Title, v => v.titleText.Text)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.IconBytes, v => v.Image.Source,
                    bytes => GetBitmap(bytes)).
                DisposeWith(d);
            this.OneWayBind(ViewModel, vm=>vm.IconBytes, v => v.Image.IsVisible,
                    bytes => bytes != null).
                DisposeWith(d);
            
            messageBoxDecorator.AddButtonsToGrid(buttonGrid, ViewModel.ButtonEnum, ViewModel.ButtonStyles);
            messageBoxDecorator.FindBlackoutBorder(Owner);
            messageBoxDecorator.SetBlackout();
            
            Closing += delegate(object _, WindowClosingEventArgs eventsArgs) {
                // Closes made by code, such as the cancel handler, have already set DialogResult,
                // so only other closes, like the title-bar button, are turned into Cancel here.
                if (!eventsArgs.IsProgrammatic)
                    ViewModel.DialogResult = DialogResult.Cancel;
                messageBoxDecorator.RemoveBlackout();
            };
        });
    }

    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) AvaloniaXamlLoader.Load(this);
        this.titleText = this.FindNameScope()?.Find<TextBlock>("titleText");
        this.cancelButton = this.FindNameScope()?.Find<Button>("cancelButton");
        this.Image = this.FindNameScope()?.Find<Image>("Image");
        this.textBody = this.FindNameScope()?.Find<TextBlock>("textBody");
        this.buttonGrid = this.FindNameScope()?.Find<Grid>("buttonGrid");
    }

    private void OnCancelButtonClick(object d, Avalonia.Interactivity.RoutedEventArgs __)
    {
        ViewModel.DialogResult = DialogResult.Cancel;
        Close();
    }
}
