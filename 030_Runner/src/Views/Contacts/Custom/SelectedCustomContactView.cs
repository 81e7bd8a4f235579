/*
 * Shows the selected custom contact's name, representation, description and icon, next to a button
 * whose flyout menu offers clearing the contact's history and opening its history folder. The
 * constructor wires two button handlers, click and right-button press, and both go through
 * ShowOrHideFlyoutMenu to toggle the flyout. The view-model bindings are made inside
 * WhenActivated, so they are disposed together when the view deactivates and made again on the
 * next activation.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using Avalonia.ReactiveUI;
using Material.Styles.Models;
using ReactiveUI;
using Runner.Converters;
using Runner.Core.ViewModels.Contacts.Custom;
using Runner.LocalizationUI;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Runner.Core.ViewModels.Contacts;

namespace Runner.Views.Contacts.Custom
{
    public partial class SelectedCustomContactView : ReactiveUserControl<CustomContactViewModel>
    {
        public SelectedCustomContactView()
        {
            InitializeComponent();

            // Click and right-button press lead to the same toggle, so a second press on either
            // one closes a flyout that the first press opened.
            showMenuButton.Click += ShowMenuButton_Click;
            showMenuButton.PointerPressed += ShowMenuButton_PointerPressed;

            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.DisplayName, v => v.contactDisplayNameTextBlock.Text)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Representation, v => v.customRepresentationTextBlock.Text)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Description, v => v.contactAdditionalInfoTextBlock.Text)
                    .DisposeWith(d);

                // The icon arrives as a byte array and is turned into a bitmap on each change
                // before it reaches the image source.
                this.OneWayBind(ViewModel, vm => vm.ContactIcon, v => v.contactIcon.Source, value =>
                    {
                        return BitmapExtension.ConvertByteArrayToBitmap(value);
                    })
                    .DisposeWith(d);

                // The enabled state of these menu items follows the view model's flags, while
                // their actions come from the commands bound below.
                this.OneWayBind(ViewModel, vm => vm.CanClearHistory, v => v.ClearContactHistoryMenuItem.IsEnabled)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.CanOpenHistoryFolder, v => v.OpenHistoryFolderMenuItem.IsEnabled)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.ClearContactHistoryCommand, v => v.ClearContactHistoryMenuItem)
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.OpenHistoryFolderCommand, v => v.OpenHistoryFolderMenuItem)
                    .DisposeWith(d);
            });
        }

        private void ShowMenuButton_Click(object? sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
                ShowOrHideFlyoutMenu(btn);
        }

        private void ShowMenuButton_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Only right-button presses get through here; a left press is left to the Click
            // handler, and a sender that is not a Button is ignored.
            if (e.GetCurrentPoint(sender as Visual).Properties.IsRightButtonPressed
                && sender is Button btn)
            {
                ShowOrHideFlyoutMenu(btn);
            }
        }

        private void ShowOrHideFlyoutMenu(Button btn)
        {
            // With no flyout attached the call does nothing; otherwise an open flyout is hidden
            // and a closed one is shown anchored to the button.
            var menu = btn.ContextFlyout;
            if (menu != null)
            {
                if (menu.IsOpen)
                {
                    menu.Hide();
                }
                else
                    menu.ShowAt(btn);
            }
        }

        public void TryCloseContextMenu()
        {
            // Acts on the button's ContextMenu; when none is set, the null-conditional call does
            // nothing.
            showMenuButton.ContextMenu?.Close();
        }
    }
}
