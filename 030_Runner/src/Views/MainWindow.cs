using System;
using System.Linq;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using ReactiveMarbles.ObservableEvents;
using Avalonia.ReactiveUI;
using DynamicData;
using Runner.Core.Arguments;
using Runner.Core.Contacts.Tasks;
using Runner.Core.MessageBox;
using Runner.Core.Models.Settings;
using Runner.Core.Util;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts;

namespace Runner.Views
{
    public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
    {
        /// <summary>
        /// Sets up every binding, subscription and interaction for one activation of the window;
        /// whatever is added to d is released together when the window deactivates.
        /// </summary>
        private void BindOnActivation(CompositeDisposable d)
        {
            // Pressing on the custom title bar starts a window drag.
            AppTitleBar
                .Events()
                .PointerPressed
                .Subscribe(e => BeginMoveDrag(e))
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.Contacts, v => v.contactItemsControl.ItemsSource)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.SelectedContactViewModel, v => v.contactItemsControl.SelectedItem)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.ChatMessage, v => v.chatTextBox.Text)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.IsSendMessageButtonEnabled, v => v.sendMessageButton.IsEnabled)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.IsVisibleCommandsPanel, v => v.commandsPanel.IsVisible)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.ContactsSearchString, v => v.contactsSearchTextBox.Text)
                .DisposeWith(d);
            // The box is written from ContactsSearchString and also writes back to it, so only
            // non-null text that has changed and then stayed unchanged for 500 ms reaches the view
            // model; a value that merely echoes back is ignored by DistinctUntilChanged.
            contactsSearchTextBox
                .WhenAnyValue(x => x.Text)
                .Where(x => x != null)
                .DistinctUntilChanged()
                .Throttle(TimeSpan.FromMilliseconds(SearchRefreshDelay), RxApp.MainThreadScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x => ViewModel!.ContactsSearchString = x)
                .DisposeWith(d);

            // This subscription is not added to d, so it outlives deactivation; a later activation
            // adds another one and the handler then runs once per subscription.
            this
                .WhenAnyValue(x => x.ViewModel!.SelectedContactViewModel)
                .Throttle(TimeSpan.FromMilliseconds(ContactSwitchDelay), RxApp.MainThreadScheduler)
                .WhereNotNull()
                .Subscribe(x =>
                {
                    ExecuteMethodsForSelectedContact(x);
                });

            // Like the selected-contact subscription, this one is not disposed with d.
            this
                .WhenAnyValue(x => x.ViewModel!.ActiveChatViewModel)
                .Throttle(TimeSpan.FromMilliseconds(ContactSwitchDelay), RxApp.MainThreadScheduler)
                .WhereNotNull()
                .Subscribe(x =>
                {
                    ExecuteMethodsForSelectedChat(x);
                });

            this
                .WhenAnyValue(x => x.ViewModel!.IsChatVisible)
                .DistinctUntilChanged()
                .Subscribe(x => ShowChatForActivityInput(x));

            this
                .WhenAnyValue(x => x.ViewModel!.IsVisibleMessageBoxButton)
                .DistinctUntilChanged()
                .Subscribe(x => ShowChatMessageBoxButton());

            // The current panel visibility is passed on together with d, so whatever the handler
            // binds is tied to this activation's lifetime.
            this
                .WhenAnyValue(x => x.ViewModel!.IsVisibleCommandsPanel)
                .DistinctUntilChanged()
                .Subscribe(x => BindCommandsPanelVisibilityCommand(x, d));

            // The list button and the panel button run the same start command with the same
            // default arguments, so both stay enabled or disabled together.
            this.BindCommand(ViewModel, vm => vm.StartTaskReactiveCommand, v => v.StartTaskListButton,
                    vm => vm.DefaultStartTaskArgs)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.StartTaskReactiveCommand, v => v.startTaskPanelButton,
                    vm => vm.DefaultStartTaskArgs)
                .DisposeWith(d);
            // A command appears both as a list item and as a button inside that item, and both are
            // bound to the same visibility flag.
            this.OneWayBind(ViewModel, vm => vm.AreVisibleTaskCommands, v => v.startTaskListBoxItem.IsVisible)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.AreVisibleTaskCommands, v => v.StartTaskListButton.IsVisible)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.StopTaskReactiveCommand, v => v.StopTaskListButton,
                    vm => vm.DefaultStopTaskArgs)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.StopTaskReactiveCommand, v => v.stopTaskPanelButton,
                    vm => vm.DefaultStopTaskArgs)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.AreVisibleTaskCommands, v => v.stopTaskListBoxItem.IsVisible)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.AreVisibleTaskCommands, v => v.StopTaskListButton.IsVisible)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.StartTaskImpactReactiveCommand, v => v.StartTaskImpactListButton,
                    vm => vm.DefaultStartTaskImpactArgs)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.AreVisibleTaskImpactCommands,
                    v => v.startTaskImpactListBoxItem.IsVisible)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.AreVisibleTaskImpactCommands, v => v.StartTaskImpactListButton.IsVisible)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.StopTaskImpactReactiveCommand, v => v.CancelTaskImpactListButton,
                    vm => vm.DefaultCancelTaskImpactArgs)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.AreVisibleTaskImpactCommands,
                    v => v.cancelTaskImpactListBoxItem.IsVisible)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.AreVisibleTaskImpactCommands, v => v.CancelTaskImpactListButton.IsVisible)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.ConnectReactiveCommand, v => v.ConnectListButton,
                    vm => vm.DefaultConnectArgs)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.DisconnectReactiveCommand, v => v.DisconnectListButton,
                    vm => vm.DefaultDisconnectArgs)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.LoadTasksReactiveCommand, v => v.LoadTasksListButton,
                    vm => vm.DefaultLoadTasksArgs)
                .DisposeWith(d);

            // Connect, disconnect and load tasks are shown or hidden as one group through
            // AreVisibleConnectionCommands.
            this.OneWayBind(ViewModel, vm => vm.AreVisibleConnectionCommands, v => v.connectListBoxItem.IsVisible)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.AreVisibleConnectionCommands, v => v.ConnectListButton.IsVisible)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.AreVisibleConnectionCommands, v => v.disconnectListBoxItem.IsVisible)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.AreVisibleConnectionCommands, v => v.DisconnectListButton.IsVisible)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.AreVisibleConnectionCommands, v => v.loadTasksListBoxItem.IsVisible)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.AreVisibleConnectionCommands, v => v.LoadTasksListButton.IsVisible)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.AddLocalProjectReactiveCommand, v => v.AddLocalProjectMenuItem)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.AddEvvivioMasterConnectionReactiveCommand, v => v.AddEvvivioMasterConnectionMenuItem)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.OpenEvvivioMasterProjectsWindowReactiveCommand, v => v.AddEvvivioMasterProjectMenuItem)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.SendMessageToChatReactiveCommand, v => v.sendMessageButton, vm => vm.ChatMessage)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.OpenSettingsReactiveCommand, v => v.settingsButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.MessageBoxReactiveCommand, v => v.messageboxButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.LoadTasksFromAnyAvailableMasterReactiveCommand, v => v.loadTasksFromMasterButton,
                    vm => vm.DefaultLoadTasksFromAnyAvailableMasterArgs)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.ClearSearchCommand, v => v.clearSearchButton)
                .DisposeWith(d);

            {
                // Runs once as soon as the window activates, with the panel treated as hidden, so
                // the handler always gets a starting state; the WhenAnyValue subscription above
                // may call it again with the actual value.
                BindCommandsPanelVisibilityCommand(false, d);
            }

            this.BindInteraction(ViewModel, x => x.ShowFileDialogInteraction, ShowFileDialog)
                .DisposeWith(d);

            this.BindInteraction(ViewModel, x => x.ShowSettingsDialogInteraction, ShowSettingsDialog)
                .DisposeWith(d);

            // The null-forgiving operator only suppresses a nullability warning about the handler;
            // it changes nothing when the code runs.
            this.BindInteraction(ViewModel, x => x.ShowMessageBoxInteraction, ShowMessageBox!)
                .DisposeWith(d);

            this.BindInteraction(ViewModel, x => x.ShowMessageBoxWithCheckboxInteraction, ShowMessageBoxWithCheckbox)
                .DisposeWith(d);

            this.BindInteraction(ViewModel, x => x.EditLocalTaskContactInteraction, EditLocalTaskContact)
                .DisposeWith(d);

            // The same handler serves both this interaction and
            // ShowMasterConnectionWindowInteraction below.
            this.BindInteraction(ViewModel, x => x.EditMasterConnectionContactInteraction, ShowMasterConnectionWindow)
                .DisposeWith(d);

            this.BindInteraction(ViewModel, x => x.EditMasterTaskContactInteraction, EditMasterTaskContact)
                .DisposeWith(d);

            this.BindInteraction(ViewModel, x => x.EditMasterTaskImpactContactInteraction, EditMasterTaskImpactContact)
                .DisposeWith(d);
            
            this.BindInteraction(ViewModel, x => x.SwitchSelectedContactInteraction, SwitchSelectedContact)
                .DisposeWith(d);

            this.BindInteraction(ViewModel, x => x.ChangeCommandsIconInteraction, ChangeCommandsIcon)
                .DisposeWith(d);
            
            this.BindInteraction(ViewModel, x => x.RunSendAnimationInteraction, RunSendAnimationHandler)
                .DisposeWith(d);
            
            this.BindInteraction(ViewModel, x => x.ShowMasterConnectionWindowInteraction, ShowMasterConnectionWindow)
                .DisposeWith(d);
            
            this.BindInteraction(ViewModel, x => x.ShowMasterProjectsInteraction, ShowMasterTasksWindow)
                .DisposeWith(d);

            // Waits 200 ms after the selection settles, so rapid clicking through the list builds
            // command arguments only for the last contact; a null selection leaves the previous
            // arguments in place.
            this.WhenAnyValue(x => x.ViewModel!.SelectedContactViewModel)
                .Throttle(TimeSpan.FromMilliseconds(ContactSwitchDelay), RxApp.MainThreadScheduler)
                .WhereNotNull()
                .DistinctUntilChanged()
                .Subscribe(x => ViewModel!.BuildCommandsArgs(x));

            // Clearing UpDownMessageHelper on focus loss makes up/down message navigation start
            // over the next time the chat box gets focus.
            chatTextBox
                .GetObservable(InputElement.LostFocusEvent)
                .Subscribe(_ =>
                {
                    // The view model can be unset at the moment focus is lost, so it is checked
                    // before the helper is cleared.
                    if (ViewModel is not null)
                    {
                        ViewModel.UpDownMessageHelper = null;
                    }
                })
                .DisposeWith(d);

            // Delete acts only when the selected item is a contact that allows deletion; the
            // command receives the contact's display name, not the contact object, so the view
            // model has to resolve the contact from that name.
            var deletedContactNames = this
                    .GetObservable(InputElement.KeyDownEvent)
                    .Where(e => e.Key == Key.Delete)
                    .Select(_ => (ContactViewModel)contactItemsControl.SelectedItem)
                    .Where(x => x is not null && x.CanDeleteContact)
                    .Select(contact => contact.DisplayName)
                ;

            deletedContactNames.InvokeCommand(this, v => v.ViewModel!.RemoveContactReactiveCommand)
                .DisposeWith(d);
        }
    }
}
