/*
 * Handles the window's side of view-model interactions and lays out the chat area. Each contact
 * edit interaction builds an edit view model from the input contact and lists taken from the
 * current contacts. It then passes through one shared modal routine, which shades the window and
 * sets the interaction output. Other handlers run the send-button border animation and swap the
 * commands icon. Selecting a contact or chat reuses one ChatView and one tab per contact GUID. The
 * chat input switches between short and long style classes, driven by ShowChatForActivityInput
 * together with the task panel highlight.
 */
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Util;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Runner;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.ReactiveUI;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia;
using Avalonia.Input;
using Avalonia.Layout;
using ReactiveUI;
using System.Reactive;

namespace Runner.Views
{
    public partial class MainWindow
        : ReactiveWindow<MainWindowViewModel>
    {        
        // The four edit handlers open the Edit*ContactView windows with their Edit*ViewModels (as in MainWindow.OpeningAndScaling):
        // the ConnectionView/MasterTaskView/MasterTaskImpactView/LocalTaskView variant these methods first named
        // exists nowhere, and the contact fields it copied are not on the contact classes.
        private System.IObservable<System.Reactive.Unit>
        ShowMasterConnectionWindow(IInteractionContext<MasterConnectionContact, MasterConnectionContact> interaction)
        {
            // The names list comes from ContactNames, so it is null when no view model is attached
            // to the window.
            var vm = new EditMasterConnectionViewModel(interaction.Input, ContactNames());
            return ShowEditContactDialog(interaction, vm, new EditMasterConnectionContactView { ViewModel = vm });
        }

        private System.IObservable<System.Reactive.Unit>
        EditMasterTaskContact(IInteractionContext<MasterTaskContact, MasterTaskContact> interaction)
        {
            // Project file names are taken only from contacts whose view model is a
            // MasterTaskContactViewModel, the same kind as the contact being edited.
            var vm = new EditMasterTaskContactViewModel(interaction.Input, ContactNames(), ProjectFileNames<MasterTaskContactViewModel>());
            return ShowEditContactDialog(interaction, vm, new EditMasterTaskContactView { ViewModel = vm });
        }

        private System.IObservable<System.Reactive.Unit>
        EditMasterTaskImpactContact(IInteractionContext<MasterTaskImpactContact, MasterTaskImpactContact> interaction)
        {
            var vm = new EditMasterTaskImpactContactViewModel(interaction.Input, ContactNames());
            return ShowEditContactDialog(interaction, vm, new EditMasterTaskImpactContactView { ViewModel = vm });
        }

        private System.IObservable<System.Reactive.Unit>
        EditLocalTaskContact(IInteractionContext<LocalTaskContact, LocalTaskContact> interaction)
        {
            // Works like the master task handler, but the file names come only from
            // LocalTaskContactViewModel entries.
            var vm = new EditLocalTaskContactViewModel(interaction.Input, ContactNames(), ProjectFileNames<LocalTaskContactViewModel>());
            return ShowEditContactDialog(interaction, vm, new EditLocalTaskContactView { ViewModel = vm });
        }

        /// <summary>
        /// Shades the window while the modal edit dialog is open. Any result but Yes hands the unchanged input back,
        /// so the caller always gets an output and keeps the original contact on cancel.
        /// </summary>
        private System.IObservable<System.Reactive.Unit> ShowEditContactDialog<TContact>(
            IInteractionContext<TContact, TContact> interaction, EditContactViewModelBase<TContact> vm, Window view)
            where TContact : IContact
        => Observable
            .FromAsync(async () =>
            {
                // The shade goes up before the dialog opens and comes down only after the await
                // returns, so it covers the whole time the modal is shown.
                blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Blackout", ColorType.Background));
                blackOut.ZIndex = _zIndexShadow;
                try
                {
                    view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    await view.ShowDialog(this);
                }
                catch
                {
                }
                // The output is set after the try block, so the interaction gets its value whether
                // the dialog closes normally or showing it throws.
                interaction.SetOutput(vm.DialogResult is DialogResult.Yes ? vm.Contact : interaction.Input);
                blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Transparent", ColorType.Background));
                blackOut.ZIndex = _zIndexTransparent;
                return System.Reactive.Unit.Default;
            }, RxApp.MainThreadScheduler);

        private System.Collections.Generic.List<string> ContactNames()
            => ViewModel?.Contacts.Select(x => x.DisplayName).ToList();

        /// <summary>
        /// Each matching entry is cast to ContactViewModel and its Contact to ITaskContact. A
        /// failed cast gives a null entry instead of dropping it, so the list keeps one slot per
        /// matching contact, in Contacts order.
        /// </summary>
        private System.Collections.Generic.List<string> ProjectFileNames<TViewModel>()
            => ViewModel?.Contacts.OfType<TViewModel>().Select(x => (x as ContactViewModel)?.Contact as ITaskContact).Select(x => x?.ProjectFilename).ToList();

        private System.IObservable<System.Reactive.Unit>
        RunSendAnimationHandler(IInteractionContext<System.Reactive.Unit, System.Reactive.Unit> interaction)
        {
            // Any animation token from an earlier send is cancelled before a new source replaces
            // it, so only the latest call holds a live token.
            if (_cancelTokenSenderAnimation is not null 
                && _cancelTokenSenderAnimation.IsCancellationRequested is false)
            {
                _cancelTokenSenderAnimation.Cancel();
            }
            _cancelTokenSenderAnimation = new CancellationTokenSource();
            var token = _cancelTokenSenderAnimation.Token;

            // StartAsync begins the work at once on the main thread scheduler. The three-second
            // delay is not given the token, so Stop and SetOutput still run after a cancellation.
            return Observable.StartAsync(async () =>
            {
                var borderAnimation =
                    Views.Controls.Window.CustomWindow.DrawBottomBorders(messageboxButton, 3);
                borderAnimation.Start(messageboxButton, token);
                await Task.Delay(TimeSpan.FromSeconds(3));
                borderAnimation.Stop();
                interaction.SetOutput(System.Reactive.Unit.Default);
            }, RxApp.MainThreadScheduler);
        }
        
        private System.IObservable<System.Reactive.Unit>
        ChangeCommandsIcon(IInteractionContext<bool, System.Reactive.Unit> interaction)
        => Observable
            .Start(() =>
            {
                // True shows the cross icon and hides the label; false restores the burger icon,
                // its right and top margin, and the label.
                if (interaction.Input)
                {
                    SetCommandsCrossIcon();
                }
                else
                {
                    SetCommandsBurgerIcon();
                }
                interaction.SetOutput(System.Reactive.Unit.Default);
            }, RxApp.MainThreadScheduler);

        private void
        SetCommandsCrossIcon()
        {
            commandsIcon.Margin = Thickness.Parse("0,0,0,0");
            // The resource is cast with as, so a missing resource, or one that is not a Canvas,
            // leaves the child null.
            commandsIcon.Child
                = this.FindResource("CanvasCrossIcon") as Avalonia.Controls.Canvas;
            commandsText.IsVisible = false;
        }

        private void 
        SetCommandsBurgerIcon()
        {
            commandsIcon.Margin = Thickness.Parse("0,3,15,0");
            commandsIcon.Child
                = this.FindResource("CanvasBurgerIcon") as Avalonia.Controls.Canvas;
            commandsText.IsVisible = true;
        }

        private void 
        ExecuteMethodsForSelectedContact(ContactViewModel vm)
        {
            SetSelectedContactViewModel(vm);
            ChangeChatControlsVisibility(vm);
            ShowChatMessageBoxButton();
            //We need to update list of available commands after changing of list of selected contacts
            ViewModel.BuildCommandsArgs(vm);
        }

        private void
        ExecuteMethodsForSelectedChat(ChatViewModel vm)
        {            
            chatTextBox.Focus();
            // One ChatView per contact GUID is kept in _allChats and reused, so selecting a
            // contact again shows the same view instead of building a new one.
            ChatView findChatView = _allChats.Find(x => x.ViewModel.ContactGuid.Equals(vm.ContactGuid));
            if (findChatView is null)
            {         
                findChatView = new ChatView() { ViewModel = vm };
                _allChats.Add(findChatView);
            }
            // Tabs are matched by Header, which holds the contact GUID. Each contact therefore
            // gets at most one tab, and selecting it again only reselects that tab.
            object findTabItem = chatsTabControl.Items.FirstOrDefault(x => x is TabItem item && vm.ContactGuid.Equals(item.Header));
            if (findTabItem is null)
            {              
                findTabItem = new TabItem() { Header = vm.ContactGuid, Content = findChatView, Padding = new Thickness(0) };
                chatsTabControl.Items.Add(findTabItem);
            }           
            chatsTabControl.SelectedItem = findTabItem;
        }

        private void 
        ShowChatMessageBoxButton()
        {
            // Runner contacts never show the message box button. For other contacts the button
            // follows the selected view model's IsVisibleMessageBoxButton, and with no selection
            // it keeps its current state.
            if (ViewModel.SelectedContactViewModel is RunnerContactViewModel)
            {
                messageboxButton.IsVisible = false;
                return;
            }
            //We show auto-generated callbacks buttons based on value of IsVisibleMessageBoxButton
            if (ViewModel is not null && ViewModel.SelectedContactViewModel is not null)
            {
                messageboxButton.IsVisible
                    = ViewModel.SelectedContactViewModel.IsVisibleMessageBoxButton;
            }
        }

        /// <summary>
        /// Show chat for operations, that are requesting user input, like local / master script activities (Win32API SDK activities + Task) and etc
        /// </summary>
        private void
        ShowChatForActivityInput(bool isShow)
        {
            // With no selection the long input is always restored. Runner contacts skip the branch
            // below, so their layout is left as it is.
            if (ViewModel.SelectedContactViewModel is null)
            {
                SetShortChat(false);
                return;
            }
            if (ViewModel.SelectedContactViewModel is not RunnerContactViewModel)
            {
                // Showing switches to the short input, closes an open commands panel, starts the
                // border blink and opens the chat. Hiding reverses these steps and also brings
                // back the commands button, panel and task list buttons.
                if (isShow)
                {
                    SetShortChat(true);
                    if (ViewModel is not null && ViewModel.IsVisibleCommandsPanel)
                    {
                        ViewModel.HideCommandsPanelReactiveCommand.Execute();
                    }
                    TaskControlPanelBorderHighlight.Classes.Add(_borderBlinkClass);
                    ShowChat();
                }
                else 
                {
                    SetShortChat(false);
                    TaskControlPanelBorderHighlight.Classes.Remove(_borderBlinkClass);
                    HideChat();
                    ShowCommandsButtonAndPanel();
                    ShowTaskListButtons();
                }
            }
        }

        private void SetContextMenuUnfocusEvents()
        {
            // Each call adds another copy of every handler, and the lambdas here cannot be removed
            // later, so this should run only once per window.
            this.PointerPressed += (s, e) => { CloseContextMenu(); };
            contactsSearchTextBox.GotFocus += CloseContextMenu_OnFocus;
            contactItemsControl.GotFocus += CloseContextMenu_OnFocus;
            chatsTabControl.GotFocus += CloseContextMenu_OnFocus;
            chatTextBox.GotFocus += CloseContextMenu_OnFocus;
            commandsButton.GotFocus += CloseContextMenu_OnFocus;
            sendMessageButton.GotFocus += CloseContextMenu_OnFocus;
            commandsPanel.GotFocus += (s, e) => { CloseContextMenu(); };
        }

        private void SetShortChat(bool isShort)
        {
            // Removing the opposite class before adding keeps only one of the two style classes
            // set on the text box.
            if (isShort)
            {
                chatTextBox.Classes.Remove(_longTextInputClass);
                chatTextBox.Classes.Add(_shortTextInputClass);
            }
            else
            {
                chatTextBox.Classes.Remove(_shortTextInputClass);
                chatTextBox.Classes.Add(_longTextInputClass);
            }
        }
    }
}
