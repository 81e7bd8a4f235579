using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Tasks;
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
        private System.IObservable<System.Reactive.Unit>
        ShowMasterConnectionWindow(InteractionContext<MasterConnectionContact, MasterConnectionContact> interaction)
        => Observable
            .FromAsync(async () =>
            {
                var dialog = new ConnectionView
                {
                    ViewModel = new ConnectionViewModel(interaction.Input)
                };
                // The dialog result string is ignored: the output is built from the input model
                // whatever way the dialog was closed, so edits made through the view model are
                // kept even on cancel.
                var result = await dialog.ShowDialog<string>(this);
                var model = interaction.Input;
                // A new contact is returned rather than the input instance, so the caller receives
                // a distinct object; collections such as MasterStatuses are assigned by reference
                // and stay shared with the input.
                interaction.SetOutput(new MasterConnectionContact
                {
                    Guid = model.Guid,
                    Name = model.Name,
                    Address = model.Address,
                    Login = model.Login,
                    Password = model.Password,
                    Token = model.Token,
                    Description = model.Description,
                    MasterStatuses = model.MasterStatuses
                });
                return System.Reactive.Unit.Default;
            }, RxApp.MainThreadScheduler);        
        
        private System.IObservable<System.Reactive.Unit>
        EditMasterTaskContact(InteractionContext<MasterTaskContact, MasterTaskContact> interaction)
        => Observable
            .FromAsync(async () =>
            {
                var dialog = new MasterTaskView
                {
                    ViewModel = new MasterTaskViewModel(interaction.Input)
                };
                var result = await dialog.ShowDialog<string>(this);
                var model = interaction.Input;
                // Same pattern as the connection dialog: the dialog result is ignored and a new
                // contact is copied from the edited input, with statuses, statistics and
                // parameters shared by reference.
                interaction.SetOutput(new MasterTaskContact
                {
                    Guid = model.Guid,
                    Name = model.Name,
                    TaskName = model.TaskName,
                    ConnectionGuid = model.ConnectionGuid,
                    TaskGuid = model.TaskGuid,
                    ExecutionLockerType = model.ExecutionLockerType,
                    ExecutionCallNumber = model.ExecutionCallNumber,
                    ExecutionCallTime = model.ExecutionCallTime,
                    ExecutionRunningType = model.ExecutionRunningType,
                    Description = model.Description,
                    TaskStatuses = model.TaskStatuses,
                    TaskDurationStatistic = model.TaskDurationStatistic,
                    TaskParameters = model.TaskParameters
                });
                return System.Reactive.Unit.Default;
            }, RxApp.MainThreadScheduler);
        
        private System.IObservable<System.Reactive.Unit>
        EditMasterTaskImpactContact(InteractionContext<MasterTaskImpactContact, MasterTaskImpactContact> interaction)
        => Observable
            .FromAsync(async () =>
            {
                var dialog = new MasterTaskImpactView
                {
                    ViewModel = new MasterTaskImpactViewModel(interaction.Input)
                };
                var result = await dialog.ShowDialog<string>(this);
                var model = interaction.Input;                
                // Copies every impact field from the edited input into a new contact regardless of
                // how the dialog closed; statuses and parameters remain the same references as in
                // the input.
                interaction.SetOutput(new MasterTaskImpactContact
                {
                    Guid = model.Guid,
                    Name = model.Name,
                    LocalApplicationName = model.LocalApplicationName,
                    LocalApplicationWindowEventType = model.LocalApplicationWindowEventType,
                    LocalApplicationNameImpactCondition = model.LocalApplicationNameImpactCondition,
                    LocalApplicationNameImpactType = model.LocalApplicationNameImpactType,
                    LocalApplicationWindowCloseEventType = model.LocalApplicationWindowCloseEventType,
                    LocalImpactConnectionGuid = model.LocalImpactConnectionGuid,
                    LocalApplicationWindowClosePid = model.LocalApplicationWindowClosePid,
                    LocalApplicationWindowEventPid = model.LocalApplicationWindowEventPid,
                    LocalParentTaskGuid = model.LocalParentTaskGuid,
                    LocalParentTaskConditionResult = model.LocalParentTaskConditionResult,
                    Description = model.Description,
                    ImpactStatuses = model.ImpactStatuses,
                    ImpactParameters = model.ImpactParameters
                });
                return System.Reactive.Unit.Default;
            }, RxApp.MainThreadScheduler);
        
        private System.IObservable<System.Reactive.Unit>
        EditLocalTaskContact(InteractionContext<LocalTaskContact, LocalTaskContact> interaction)
        => Observable
            .FromAsync(async () =>
            {
                var vm = interaction.Input;
                // Unlike the other editors, the view receives the contact directly rather than a
                // view model wrapping it.
                var dialog = new LocalTaskView(vm);
                var result = await dialog.ShowDialog<string>(this);
                interaction.SetOutput(new LocalTaskContact
                {
                    Guid = vm.Guid,
                    Name = vm.Name,
                    TaskName = vm.TaskName,
                    TaskGuid = vm.TaskGuid,
                    ExecutionLockerType = vm.ExecutionLockerType,
                    ExecutionCallNumber = vm.ExecutionCallNumber,
                    ExecutionCallTime = vm.ExecutionCallTime,
                    ExecutionRunningType = vm.ExecutionRunningType,
                    Description = vm.Description,
                    TaskStatuses = vm.TaskStatuses,
                    TaskDurationStatistic = vm.TaskDurationStatistic,
                    TaskParameters = vm.TaskParameters
                });
                return System.Reactive.Unit.Default;
            }, RxApp.MainThreadScheduler);
        
        private System.IObservable<System.Reactive.Unit>
        RunSendAnimationHandler(InteractionContext<System.Reactive.Unit, System.Reactive.Unit> interaction)
        {
            // A previous animation that is still running is cancelled first, so at most one border
            // animation is driven by the current token; the old source is replaced without being
            // disposed.
            if (_cancelTokenSenderAnimation is not null 
                && _cancelTokenSenderAnimation.IsCancellationRequested is false)
            {
                _cancelTokenSenderAnimation.Cancel();
            }
            _cancelTokenSenderAnimation = new CancellationTokenSource();
            var token = _cancelTokenSenderAnimation.Token;

            // StartAsync begins the work immediately on the UI scheduler, unlike FromAsync, so the
            // animation runs even if the interaction result is never subscribed to again.
            return Observable.StartAsync(async () =>
            {
                var borderAnimation =
                    Views.Controls.Window.CustomWindow.DrawBottomBorders(messageboxButton, 3);
                borderAnimation.Start(messageboxButton, token);
                // The border is shown for a fixed three seconds, then stopped explicitly; the
                // delay does not observe the token, so a cancelled run still reaches Stop after
                // its own three seconds.
                await Task.Delay(TimeSpan.FromSeconds(3));
                borderAnimation.Stop();
            }, RxApp.MainThreadScheduler);
        }
        
        private System.IObservable<System.Reactive.Unit>
        ChangeCommandsIcon(InteractionContext<bool, System.Reactive.Unit> interaction)
        => Observable
            .Start(() =>
            {
                if (interaction.Input)
                {
                    SetCommandsCrossIcon();
                }
                else
                {
                    SetCommandsBurgerIcon();
                }
                // The output must be set or the interaction handler would complete without a
                // result for the caller.
                interaction.SetOutput(System.Reactive.Unit.Default);
            }, RxApp.MainThreadScheduler);

        private void
        SetCommandsCrossIcon()
        {
            // The cross icon sits with no margin and hides the caption; the burger icon restores
            // both, so the two setters must be kept in step.
            commandsIcon.Margin = Thickness.Parse("0,0,0,0");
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
            // Chat views are cached per contact Guid, so reselecting a contact reuses its existing
            // view and history instead of creating a new one.
            ChatView findChatView = _allChats.Find(x => x.ViewModel.ContactGuid.Equals(vm.ContactGuid));
            if (findChatView is null)
            {         
                findChatView = new ChatView() { ViewModel = vm };
                _allChats.Add(findChatView);
            }
            // Tabs are matched by Header, which holds the contact Guid, so each contact gets at
            // most one tab.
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
            // Runner contacts never show the message box button, whatever their
            // IsVisibleMessageBoxButton value.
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
            // With no selected contact the input box is reset to its long form and nothing else
            // changes.
            if (ViewModel.SelectedContactViewModel is null)
            {
                SetShortChat(false);
                return;
            }
            // Runner contacts are ignored here, so their chat layout never switches for activity
            // input.
            if (ViewModel.SelectedContactViewModel is not RunnerContactViewModel)
            {
                if (isShow)
                {
                    SetShortChat(true);
                    // The commands panel is hidden while input is requested so the shortened chat
                    // and highlighted task panel stay in view.
                    if (ViewModel is not null && ViewModel.IsVisibleCommandsPanel)
                    {
                        ViewModel.HideCommandsPanelReactiveCommand.Execute();
                    }
                    TaskControlPanelBorderHighlight.Classes.Add(_borderBlinkClass);
                    ShowChat();
                }
                else 
                {
                    // Hiding reverses every step of the show branch and also restores the commands
                    // and task list buttons.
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
            // Any pointer press on the window closes the context menu, in addition to focus moving
            // to the listed controls.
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
            if (isShort)
            {
                // The short and long classes are swapped rather than toggled so that exactly one
                // of them is on the text box at any time.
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
