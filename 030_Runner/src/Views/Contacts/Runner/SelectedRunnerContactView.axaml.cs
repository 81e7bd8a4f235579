/*
 * Shows a selected runner contact with a menu button. On activation it binds the contact's display
 * name, plus the enabled state and commands of the clear-history and open-history-folder menu
 * items, to the view model. A left click or a right-button press on the menu button toggles its
 * flyout. A public method closes the button's context menu from outside.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Core.Network;
using ReactiveUI;
using Runner.Core.Models.InteractiveRunner;
using Runner.Core.ViewModels.Contacts.Runner;
using System.Reactive.Disposables;

namespace Runner.Views.Contacts.Runner;

public partial class SelectedRunnerContactView : ReactiveUserControl<RunnerContactViewModel> {
    public SelectedRunnerContactView() {
        InitializeComponent();

        // Click handles the usual activation, and PointerPressed adds right-button presses, so
        // both toggle the same flyout.
        showMenuButton.Click += ShowMenuButton_Click;
        showMenuButton.PointerPressed += ShowMenuButton_PointerPressed;

        // Every binding is registered on d, so it is released when the view deactivates.
        this.WhenActivated(d => {
            //bind contact display name
            this.OneWayBind(ViewModel, vm => vm.DisplayName, v => v.contactDisplayNameTextBlock.Text)
            .DisposeWith(d);

            //bind context menu items ui status
            this.OneWayBind(ViewModel, vm => vm.CanClearHistory, v => v.ClearContactHistoryMenuItem.IsEnabled)
            .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.CanOpenHistoryFolder, v => v.OpenHistoryFolderMenuItem.IsEnabled)
            .DisposeWith(d);

            //bind context menu items commands
            this.BindCommand(ViewModel, vm => vm.ClearContactHistoryCommand, v => v.ClearContactHistoryMenuItem)
            .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.OpenHistoryFolderCommand, v => v.OpenHistoryFolderMenuItem)
            .DisposeWith(d);
        });
    }

    #region context menu

    private void ShowMenuButton_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e) {
        if (sender is Button btn) {
            ShowOrHideFlyoutMenu(btn);
        }
    }

    private void ShowMenuButton_PointerPressed(object sender, PointerPressedEventArgs e) {
        // Only right-button presses toggle the flyout here; other presses are left to Click.
        if (e.GetCurrentPoint(sender as Visual).Properties.IsRightButtonPressed) {
            if (sender is Button btn) {
                ShowOrHideFlyoutMenu(btn);
            }
        }
    }

    /// <summary>
    /// A button without a flyout is ignored; otherwise an open flyout hides and a closed one opens
    /// anchored to the button.
    /// </summary>
    private void ShowOrHideFlyoutMenu(Button btn) {
        var flyout = btn.ContextFlyout;
        if (flyout is not null) {
            if (flyout.IsOpen) {
                flyout.Hide();
            } else {
                flyout.ShowAt(btn);
            }
        }
    }

    public void TryCloseContextMenu() {
        // The null-conditional call makes this a no-op when the button has no ContextMenu.
        showMenuButton.ContextMenu?.Close();
    }
    #endregion
}
