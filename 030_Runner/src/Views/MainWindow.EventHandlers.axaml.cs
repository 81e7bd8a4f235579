/*
 * Partial-class handlers that turn window input into view-model updates or other MainWindow
 * actions: dragging the window, pushing search text, forwarding contact and chat selections, and
 * reading the selected contact on key events.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Material.Styles.Controls;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts;
using System.Reactive;
using System.Reactive.Disposables;

namespace Runner.Views
{
    public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
    {
        private void OnPointerPressed(PointerPressedEventArgs e)
        {
            // Hands the press to Avalonia's move-drag, so the window follows the pointer until
            // release.
            BeginMoveDrag(e);
        }

        private void HandleSearch(string x)
        {
            // Passes the text unchanged, empty strings included, to the view model's search
            // property.
            ViewModel.ContactsSearchString = x;
        }

        private void ExecuteMethodsForAnyItemsClick(ContactViewModel x)
        {
            ExecuteMethodsForSelectedContact(x);
        }

        private void ExecuteMethodsForAnyChatClick(ChatViewModel x)
        {
            ExecuteMethodsForSelectedChat(x);
        }

        private void ExecuteMethodsForAnyScriptCommand(bool x)
        {
            ShowChatForActivityInput(x);
        }

        private void ExecuteMethodsForAnyWorkflowCommand(bool x)
        {
            ShowChatMessageBoxButton();
        }

        private void ExecuteMethodsForAnyContextMenuItemClick(ContactViewModel x)
        {
            ViewModel.BuildCommandsArgs(x);
        }

        private void HandleContactClear(RoutedEventArgs d)
        {
            // The check lets this run before a view model is attached.
            if (ViewModel != null)
                ViewModel.UpDownMessageHelper = null;
        }

        private ContactViewModel HandleSelectedContactUpDownAction(KeyEventArgs d)
        {
            // Reads contactItemsControl's current selection without looking at the key; no
            // selection yields null.
            return (ContactViewModel)contactItemsControl.SelectedItem;
        }
    }
}
