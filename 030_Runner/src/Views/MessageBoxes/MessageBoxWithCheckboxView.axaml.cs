/*
 * Shows a message box window with an optional checkbox, binding the view model's text, title, icon
 * and option text to the window's controls while it is activated. On activation it creates a
 * MessageBoxDecorator, given a callback that closes the window, and uses it to fill the button
 * grid from the view model's button set and styles and to apply a blackout found from the owner
 * window. Cancel sets the result to Cancel, removes the blackout and closes. When the activation
 * scope is disposed, a Yes result with the box ticked is rewritten as StopChecked.
 */
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Metadata;
using Avalonia.ReactiveUI;
using Runner.Core.MessageBox;
using Runner.Core.ViewModels.MessageBoxes;
using ReactiveUI;
using System;
using System.IO;
using System.Reactive.Disposables;
using Runner.Core.Util;
using Splat;


namespace Runner.Views.MessageBoxes
{
    public partial class MessageBoxWithCheckboxView : ReactiveWindow<MessageBoxWithCheckboxViewModel>
    {
        public MessageBoxWithCheckboxView()
        {
            InitializeComponent();
            // Pressing Escape clicks the cancel button.
            cancelButton.HotKey = new KeyGesture(Key.Escape);
            
            this.WhenActivated(d =>
            {
                var messageBoxDecorator = new MessageBoxDecorator(() => Close(),ViewModel);
                
                // The cancel button is shown only for the YesNo and YesNoCancel button sets.
                this.OneWayBind(ViewModel, vm => vm.ButtonEnum,
                        v => v.cancelButton.IsVisible, 
                        (valueButtonEnum) => valueButtonEnum == MessageBoxButtons.YesNo ||
                                     valueButtonEnum == MessageBoxButtons.YesNoCancel)
                    .DisposeWith(d);
                cancelButton.Click += (_, __) =>
                {
                    ViewModel.DialogResult = DialogResult.Cancel;
                    messageBoxDecorator.RemoveBlackout();
                    Close();
                };
                this.OneWayBind(ViewModel, vm => vm.Text,
                        v => v.textBody.Text)
                .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Title,
                        v => v.titleText.Text)
                .DisposeWith(d);
                // Null icon bytes give no image source; other bytes are decoded into a bitmap.
                this.OneWayBind(ViewModel, vm => vm.IconBytes,
                        v => v.Image.Source,
                        (bytes) =>  GetBitmap(bytes))
                .DisposeWith(d);
                // The image is hidden when there are no icon bytes.
                this.OneWayBind(ViewModel, vm => vm.IconBytes,
                        v => v.Image.IsVisible,
                        (bytes) => bytes != null)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.OptionText,
                        v => v.optionCheckBox.Content)
                    .DisposeWith(d);
            
                // Null, empty or whitespace-only option text hides the checkbox.
                this.OneWayBind(ViewModel, vm => vm.OptionText,
                        v => v.optionCheckBox.IsVisible,
                        (s) => !string.IsNullOrWhiteSpace(s))
                    .DisposeWith(d);
                
                messageBoxDecorator.AddButtonsToGrid(buttonGrid, ViewModel.ButtonEnum,ViewModel.ButtonStyles);
                messageBoxDecorator.FindBlackoutBorder(Owner);
                messageBoxDecorator.SetBlackout();
                
               // Runs when the activation scope is disposed, so it sees the result already set by
               // a button; any result other than Yes is left unchanged.
               Disposable.Create(() =>
                {
                    if (ViewModel.DialogResult.Equals(DialogResult.Yes))
                    {
                        if (optionCheckBox.IsChecked is true)
                        {
                            ViewModel.DialogResult = DialogResult.StopChecked;
                        }
                    }
                }).DisposeWith(d);
            });
         
        }
        
        /// <summary>
        /// Returns null for null input, which matches the null check in the visibility binding
        /// above.
        /// </summary>
        private static Bitmap? GetBitmap(byte[] bytes) =>
            bytes == null ? null : new Bitmap(new MemoryStream(bytes));
    }
}
