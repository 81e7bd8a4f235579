/*
 * Shows the selected contact's display name and icon, next to a button whose flyout menu offers
 * clearing the contact's history and opening its history folder. A left click or a right-button
 * press on that button toggles the flyout through ShowOrHideFlyoutMenu. The bindings to the
 * ContactViewModel are made inside WhenActivated and are disposed as a group when the view
 * deactivates.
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
using Runner.Core.ViewModels.Contacts;
using Runner.LocalizationUI;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;

namespace Runner.Views.Contacts
{
    public partial class SelectedContactView : ReactiveUserControl<ContactViewModel>
    {
        public SelectedContactView()
        {
            InitializeComponent();

            // Both handlers feed the same toggle, so pressing either one again closes the menu it
            // opened.
            showMenuButton.Click += ShowMenuButton_Click;
            showMenuButton.PointerPressed += ShowMenuButton_PointerPressed;

            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.DisplayName, v => v.contactDisplayNameTextBlock.Text)
                    .DisposeWith(d);

                // The stored icon bytes are converted to a bitmap each time the view model's value
                // changes.
                this.OneWayBind(ViewModel, vm => vm.ContactIcon, v => v.contactIcon.Source, value =>
                    {
                        return BitmapExtension.ConvertByteArrayToBitmap(value);
                    })
                    .DisposeWith(d);

                // These flags only enable or disable the items; the commands bound below carry out
                // the actions.
                this.OneWayBind(ViewModel, vm => vm.CanOpenHistoryFolder, v => v.OpenHistoryFolderMenuItem.IsEnabled)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.CanClearHistory, v => v.ClearContactHistoryMenuItem.IsEnabled)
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
            // Left presses are not handled here and are left to Click; a sender that is not a
            // Button is skipped.
            if (e.GetCurrentPoint(sender as Visual).Properties.IsRightButtonPressed 
                && sender is Button btn)
            {
                ShowOrHideFlyoutMenu(btn);
            }
        }

        private void ShowOrHideFlyoutMenu(Button btn)
        {
            // A button without a flyout leaves the call with nothing to do; otherwise the flyout's
            // open state is flipped, and it is shown anchored to the button.
            var menu = btn.ContextFlyout;
            if(menu != null)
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
            // Closes the button's ContextMenu if one is set, and does nothing if none is set.
            showMenuButton.ContextMenu?.Close();
        }
    }
}
