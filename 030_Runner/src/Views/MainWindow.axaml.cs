/*
 * Code-behind for the main window. The constructor hooks the custom title-bar buttons, the chat
 * box keys, window closing and pointer presses, then hands the rest of the setup to
 * BindOnActivation through WhenActivated. When a contact is selected, the contact panel gets a
 * view chosen by the view model's runtime type, and the chat, command buttons and list buttons are
 * shown or hidden to match. View model interactions are answered with modal windows and a file
 * picker. While a settings or master task dialog is open, the blackOut overlay is tinted and
 * raised above the content, and it is reset once the dialog closes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using Avalonia.Input;
using Runner.Core.ViewModels;
using System;
using ReactiveUI;
using System.Reactive.Linq;
using Runner.Core.Models.Settings;
using Runner.Core.ViewModels.Contacts;
using Runner.Views.Contacts;
using Splat;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Runner.LocalizationUI;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Runner.Views.MessageBoxes;
using System.Threading;
using Microsoft.Extensions.Hosting;
using Runner.Core.Util;
using Runner.Core.ViewModels.ChatComponents;
using Runner.Core.ViewModels.MessageBoxes;
using System.Collections.Generic;
using VALVINOR.Engine.Helper;
using Runner.Core.Arguments;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Controls.Presenters;
using Runner.Core.ViewModels.Contacts.Custom;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Views.Contacts.Common;
using Runner.Views.Contacts.Runner;
using Runner.Views.Contacts.Custom;
using Runner.Views.Contacts.Impacts;
using Runner.Views.Contacts.Tasks;
using Runner.Views.Contacts.Connections;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.Contexts;
using Runner.Controls;
using Runner.Core.ViewModels.Contacts.Connections;
using Avalonia.Controls.Primitives;
using Runner.Core.MessageBox;
using ReactiveUI.Validation.Components.Abstractions;
using ReactiveUI.Validation.Abstractions;
using Desktop.Core.Services;
using Avalonia.Layout;
using Runner.Core.Util.Extensions;
using Runner.Core.MainWindowStates;
using Runner.Core.Services;
using Runner.Core.ViewModels.Contacts.Runner;

#nullable disable

namespace Runner.Views
{
    [SingleInstanceView]
    public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
    {
        readonly Dictionary<ChatViewModel, Vector> chatScrollPositions = new();
        private Vector _scrollOffsetOldChat;

        /// <summary>
        /// Registered in the tunnel phase on the whole window, so any pointer press anywhere in the
        /// window hides the add-contact flyout if it is open.
        /// </summary>
        private void CloseAddMenuEventHandler(object sender, PointerEventArgs e)
        {
            this.addNewContactButton?.Flyout?.Hide();
        }

        /// <summary>
        /// Whenever the effective viewport changes while the window is minimized, the window is set
        /// to Maximized, so it comes back maximized rather than in its normal size.
        /// </summary>
        private void MainWindow_EffectiveViewportChanged(object sender, EffectiveViewportChangedEventArgs e)
        {
            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Maximized;
        }

        const string _borderBlinkClass = "borderBlink";
        const string _animationSendButtonClass = "sendAnimation";
        const string _animationSendButtonClassStage1 = "sendAnimation1";
        const string _shortTextInputClass = "shortInputTextBox";
        const string _longTextInputClass = "longInputTextBox";
        CancellationTokenSource _cancelTokenSenderAnimation;
        private List<ChatView> _allChats;

        /// <summary>
        /// Z-order values for the blackOut overlay: it is raised to the shadow level while a dialog
        /// is open and dropped back to the transparent level afterwards.
        /// </summary>
        const int _zIndexTransparent = 0;
        const int _zIndexShadow = 1;

        /// <summary>
        /// Last normal-state size, used by ChangeStateWindow to restore the window after it leaves
        /// the maximized state.
        /// </summary>
        double _windowWidth;
        double _windowHeight;
        /// <summary>
        /// The restore size starts as the size after InitializeComponent, so leaving a maximized
        /// state before the first toggle still has a size to use.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            _allChats = new ();
            _windowWidth = Width;
            _windowHeight = Height;

            // The title-bar buttons handle PointerReleased in the tunnel phase, so each handler
            // runs on its way down to the button, before the button's own bubbling handling.
            closeButton.AddHandler(PointerReleasedEvent, CloseButton_PointerReleased, RoutingStrategies.Tunnel, handledEventsToo: false);
            hideButton.AddHandler(PointerReleasedEvent, HideButton_PointerReleased, RoutingStrategies.Tunnel, handledEventsToo: false);
            windowStateButton.AddHandler(PointerReleasedEvent, WindowStateButton_PointerReleased, RoutingStrategies.Tunnel, handledEventsToo: false);
            knowledgeBaseButton.AddHandler(PointerReleasedEvent, KnowledgeBaseButton_PointerReleased, RoutingStrategies.Tunnel, handledEventsToo: false);
            // Tunnel routing lets the Up/Down handler run before the text box's own key handling.
            // When it marks the event handled, later handlers that skip handled events never see
            // it.
            chatTextBox.AddHandler(KeyDownEvent, ChatTextBox_KeyDownPressed, RoutingStrategies.Tunnel, handledEventsToo: false);
            AppTitleBar.AddHandler(DoubleTappedEvent, AppTitleBar_DoubleTapped, RoutingStrategies.Bubble, handledEventsToo: false);

            // On close, task licenses are released. See WindowClosedHandler.
            this.AddDisposableHandler(Window.WindowClosedEvent, WindowClosedHandler);

            // handledEventsToo is false here, so presses already marked handled in the tunnel
            // phase do not close the flyout.
            this.AddHandler(PointerPressedEvent, CloseAddMenuEventHandler, RoutingStrategies.Tunnel, handledEventsToo: false);
            this.addNewContactButton.Click += AddNewContactButton_Click;
            this.EffectiveViewportChanged += MainWindow_EffectiveViewportChanged;
            SetContextMenuUnfocusEvents();
            // Hides the commands button and panel. The view model flags are only cleared if
            // ViewModel is already set at this point.
            HideAllListButtons();
            SetCommandsBurgerIcon();
            this.WhenActivated(BindOnActivation);
        }

        /// <summary>
        /// Runs after the window has closed. For each contact whose Contact is a task contact with
        /// a non-empty MasterLicense, it asks the license service to release the license, one
        /// contact at a time. Nothing happens if the service is not registered in the Splat locator
        /// or ViewModel is null.
        /// </summary>
        private async void WindowClosedHandler(object sender, RoutedEventArgs e)
        {
            var licenseService = Locator.Current.GetService<ILicenseService>();
            if (licenseService != null && ViewModel != null)
            {
                foreach (var c in ViewModel.Contacts)
                {
                    if (c.Contact is Core.Contacts.Tasks.ITaskContact taskContact && !string.IsNullOrEmpty(taskContact.MasterLicense))
                    {
                        // A failed release is ignored, so the loop still goes on to the remaining
                        // contacts.
                        try
                        {
                            await licenseService.ReleaseLicense(taskContact);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        private void AppTitleBar_DoubleTapped(object sender, TappedEventArgs e)
        {
            ChangeStateWindow();
        }

        /// <summary>
        /// Toggles between Normal and Maximized. For example, a 1000×700 normal window has that
        /// size saved and is maximized; the next toggle returns it to Normal and sets 1000×700
        /// back.
        /// </summary>
        private void ChangeStateWindow()
        {
            if (WindowState == WindowState.Normal)
            {
                _windowWidth = Width;
                _windowHeight = Height;
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
                Width = _windowWidth;
                Height = _windowHeight;
            }
        }

        /// <summary>
        /// The commands button is bound to only one command, chosen by the flag passed in: hide if
        /// the panel is visible, show otherwise. The binding is tied to d, so disposing d removes
        /// it.
        /// </summary>
        private void BindCommandsPanelVisibilityCommand(bool commandsPanelVisibility, CompositeDisposable d)
        {
            if (commandsPanelVisibility)
            {
                this.BindCommand(this.ViewModel,
                    vm => vm.HideCommandsPanelReactiveCommand,
                    v => v.commandsButton).DisposeWith(d);
            }
            else
            {
                this.BindCommand(this.ViewModel,
                    vm => vm.ShowCommandsPanelReactiveCommand,
                    v => v.commandsButton).DisposeWith(d);
            }
        }

        /// <summary>
        /// Builds a fresh selected-contact view for the given view model and places it in
        /// ActiveContactPanel, replacing whatever view was there.
        /// </summary>
        private void SetSelectedContactViewModel(ContactViewModel vm)
        {
            Control template = null;
            // Type patterns are tried in order, and the first match wins. Any type not listed
            // leaves template null, which empties the panel.
            switch (vm)
            {
                case RunnerContactViewModel runnerContactViewModel:
                    template = new SelectedRunnerContactView { ViewModel = runnerContactViewModel };
                    break;
                case CustomContactViewModel customContactViewModel:
                    template = new SelectedCustomContactView { ViewModel = customContactViewModel };
                    break;
                case ConnectionContactViewModel connectionContactViewModel:
                    template = new SelectedMasterConnectionContactView { ViewModel = connectionContactViewModel };
                    break;
                case TaskContactViewModel taskContactViewModel:
                    // Task contacts get a view only if they are local or master task view models.
                    // Any other task view model leaves template null.
                    switch (taskContactViewModel)
                    {
                        case LocalTaskContactViewModel localTask:
                            template = new SelectedLocalTaskContactView { ViewModel = localTask };
                            break;
                        case MasterTaskContactViewModel masterTask:
                            template = new SelectedMasterTaskContactView { ViewModel = masterTask };
                            break;
                        default:
                            break;
                    }
                    break;
                case MasterTaskImpactContactViewModel masterTaskImpactContactViewModel:
                    template = new SelectedMasterTaskImpactContactView { ViewModel = masterTaskImpactContactViewModel };
                    break;
                default:
                    break;
            }
            // The contact's Guid is pushed onto HistoryContacts on every call, including calls
            // where no view was created.
            this.ViewModel.HistoryContacts.Push(vm.ContactGuid);
            this.ActiveContactPanel.Child = template;
            if (this.ViewModel != null && this.ViewModel.IsVisibleCommandsPanel)
            {
                this.ViewModel.HideCommandsPanelReactiveCommand.Execute();
            }
        }

        /// <summary>
        /// Управляет видимостью элементов хата, списка выбранных задач и кнопок контактов
        /// в зависимости от выбранного типа контакта
        /// </summary>
        /// <param name="vm"></param>
        private void ChangeChatControlsVisibility(ContactViewModel vm)
        {
            // Custom and runner contacts always get the full-size chat. Task, connection and
            // impact contacts depend on IsChatVisible. Any other type, including null, hides both
            // the chat and the list buttons.
            switch (vm)
            {
                case CustomContactViewModel customContactViewModel:
                    SetShortChat(false);
                    HideAllListButtons();
                    ShowChat();
                    break;
                case RunnerContactViewModel runnerContactViewModel:
                    SetShortChat(false);
                    HideAllListButtons();
                    ShowChat();
                    break;
                // A task contact with chat visible switches to the short chat and leaves the list
                // buttons as they were. Without chat, the full-size layout is set, the chat is
                // hidden, and only the commands panel and task buttons are shown.
                case TaskContactViewModel taskContactViewModel:
                    if (vm.IsChatVisible)
                    {
                        SetShortChat(true);
                        ShowChat();
                    }
                    else
                    {
                        SetShortChat(false);
                        HideChat();
                        HideAllListButtons();
                        ShowCommandsButtonAndPanel();
                        ShowTaskListButtons();
                    }
                    break;
                // Connection and impact contacts never call SetShortChat, so the chat keeps
                // whatever size the previous selection set.
                case ConnectionContactViewModel connectionContactViewModel:
                    if (vm.IsChatVisible)
                    {
                        ShowChat();
                        HideAllListButtons();
                        HideCommandsButtonAndPanel();
                    }
                    else
                    {
                        HideChat();
                        HideAllListButtons();
                        ShowCommandsButtonAndPanel();
                        ShowConnectionListButtons();
                    }
                    break;
                case MasterTaskImpactContactViewModel:
                    if (vm.IsChatVisible)
                    {
                        ShowChat();
                        HideAllListButtons();
                        HideCommandsButtonAndPanel();
                    }
                    else
                    {
                        HideChat();
                        HideAllListButtons();
                        ShowCommandsButtonAndPanel();
                        ShowTaskImpactListButtons();
                    }
                    break;
                default:
                    HideAllListButtons();
                    HideChat();
                    break;
            }
        }

        /// <summary>
        /// Shows the commands button and its panel directly on the controls. The list-button groups
        /// below are switched through view model flags instead.
        /// </summary>
        private void ShowCommandsButtonAndPanel()
        {
            commandsButton.IsVisible = true;
            commandsButtonsPanel.IsVisible = true;

        }
        private void ShowTaskListButtons()
        {
            if (this.ViewModel != null)
                this.ViewModel.AreVisibleTaskCommands = true;
        }
        private void ShowTaskImpactListButtons()
        {
            if (this.ViewModel != null)
                this.ViewModel.AreVisibleTaskImpactCommands = true;
        }
        private void ShowConnectionListButtons()
        {
            if (this.ViewModel != null)
                this.ViewModel.AreVisibleConnectionCommands = true;
        }
        private void HideTaskListButtons()
        {
            if (this.ViewModel != null)
                this.ViewModel.AreVisibleTaskCommands = false;
        }
        private void HideTaskImpactListButtons()
        {
            if (this.ViewModel != null)
                this.ViewModel.AreVisibleTaskImpactCommands = false;
        }
        private void HideConnectionListButtons()
        {
            if (this.ViewModel != null)
                this.ViewModel.AreVisibleConnectionCommands = false;
        }
        private void HideCommandsButtonAndPanel()
        {
            commandsButton.IsVisible = false;
            commandsButtonsPanel.IsVisible = false;

        }
        /// <summary>
        /// Clears all three list-button flags and hides the commands button and panel, leaving no
        /// command controls visible.
        /// </summary>
        private void HideAllListButtons()
        {
            HideTaskListButtons();
            HideTaskImpactListButtons();
            HideConnectionListButtons();
            HideCommandsButtonAndPanel();
        }
        private void HideChat()
        {
            this.chatTextBox.IsVisible = false;
            this.sendMessageButton.IsVisible = false;

        }
        /// <summary>
        /// Focus moves into the text box, so typing goes to the chat right after it appears.
        /// </summary>
        private void ShowChat()
        {
            this.chatTextBox.IsVisible = true;
            this.chatTextBox.Focus();
            this.sendMessageButton.IsVisible = true;
        }

        /// <summary>
        /// Asks the view currently in ActiveContactPanel to close its context menu. Only runner,
        /// local task, master connection and master task views are checked; for any other child, or
        /// an empty panel, nothing happens.
        /// </summary>
        private void CloseContextMenu()
        {
            if (this.ActiveContactPanel.Child is SelectedRunnerContactView runnerContactView)
            {
                runnerContactView.TryCloseContextMenu();
                return;
            }
            if (this.ActiveContactPanel.Child is SelectedLocalTaskContactView localTaskContactView)
            {
                localTaskContactView.TryCloseContextMenu();
                return;
            }
            if (this.ActiveContactPanel.Child is SelectedMasterConnectionContactView taskConnectionContactView)
            {
                taskConnectionContactView.TryCloseContextMenu();
                return;
            }

            if (this.ActiveContactPanel.Child is SelectedMasterTaskContactView taskContactView)
            {
                taskContactView.TryCloseContextMenu();
                return;
            }
        }

        /// <summary>
        /// Up and Down ask the view model for another message and then put the caret at the end of
        /// the text. They only act while the text box is enabled. Other keys pass through
        /// untouched.
        /// </summary>
        private void ChatTextBox_KeyDownPressed(object sender, KeyEventArgs e)
        {
            // Puts the caret after the last character (for "hello" the index becomes 5; null text
            // gives 0) and marks the key handled.
            void MoveCaretToEnd()
            {
                chatTextBox.CaretIndex = chatTextBox.Text?.Length ?? 0;
                e.Handled = true;
            }

            if (e.Key == Key.Up)
            {
                if (chatTextBox.IsEnabled)
                {
                    ViewModel?.GetUpperMessage();
                    MoveCaretToEnd();
                }
            }
            else if (e.Key == Key.Down)
            {
                if (chatTextBox.IsEnabled)
                {
                    ViewModel?.GetDownerMessage();
                    MoveCaretToEnd();
                }
            }
        }

        /// <summary>
        /// After closing any open context menu, focus is given back to the sender if it is a
        /// templated control.
        /// </summary>
        private void CloseContextMenu_OnFocus(object sender, EventArgs e)
        {
            CloseContextMenu();
            if (sender is TemplatedControl templatedControl)
            {
                templatedControl.Focus();
            }
        }

        /// <summary>
        /// Clicking the add-contact button closes its tooltip if the tooltip is open. Clicks from
        /// senders that are not buttons are ignored.
        /// </summary>
        private void AddNewContactButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button button)
            {
                return;
            }
            if (ToolTip.GetIsOpen(button))
            {
                ToolTip.SetIsOpen(button, false);
            }
        }
        /// <summary>
        /// This and the next handlers act only on a left-button release. Right or middle releases
        /// on the title-bar buttons do nothing.
        /// </summary>
        private void WindowStateButton_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            if (e.GetCurrentPoint(this).Properties.PointerUpdateKind == PointerUpdateKind.LeftButtonReleased)
            {
                ChangeStateWindow();
            }
        }

        private void HideButton_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            if (e.GetCurrentPoint(this).Properties.PointerUpdateKind == PointerUpdateKind.LeftButtonReleased)
            {
                WindowState = WindowState.Minimized;
            }
        }

        private void CloseButton_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            if (e.GetCurrentPoint(this).Properties.PointerUpdateKind == PointerUpdateKind.LeftButtonReleased)
            {
                Close();
            }
        }

        /// <summary>
        /// Opens the knowledge base address taken from the localized resources, with no arguments,
        /// through ProcessHelper.
        /// </summary>
        private void KnowledgeBaseButton_PointerReleased(object sender, PointerReleasedEventArgs e)
        {
            if (e.GetCurrentPoint(this).Properties.PointerUpdateKind == PointerUpdateKind.LeftButtonReleased)
            {
                ProcessHelper.StartAndDispose(LocalizationUI.Resources.MainWindow_KnowledgeBase_Url.ToString(), null);
            }
        }

        const int SearchRefreshDelay = 500;
        const int ContactSwitchDelay = 200;

        /// <summary>
        /// Answers the settings interaction. FromAsync defers the work until the observable is
        /// subscribed and runs it on the main thread scheduler.
        /// </summary>
        private IObservable<Unit> ShowSettingsDialog(IInteractionContext<AllSettingsWindowData, AllSettingsWindowData> interaction)
        {
            return Observable
                .FromAsync(async () =>
                {
                    // Tints the overlay and raises it above the window content for the time the
                    // modal dialog is open.
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Blackout", ColorType.Background));
                    blackOut.ZIndex = _zIndexShadow;
                    var settingsWindow =
                        new SettingsWindow
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            ViewModel = new SettingsViewModel(interaction.Input)
                        };
                    await settingsWindow.ShowDialog(this);

                    // On Ok, the output keeps the input's DisplayedData and takes the settings
                    // model from the dialog's view model.
                    if (settingsWindow.ViewModel.DialogResult == DialogResult.Ok)
                    {
                        AllSettingsWindowData output = new()
                        {
                            DisplayedData = interaction.Input.DisplayedData,
                            SettingsModel = settingsWindow.ViewModel.GetModel
                        };
                        interaction.SetOutput(output);
                    }
                    else
                    {
                        // On any other result, the unchanged input is returned, so the caller gets
                        // an output in every case.
                        interaction.SetOutput(interaction.Input);
                    }
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Transparent", ColorType.Background));
                    blackOut.ZIndex = _zIndexTransparent;

                    return Unit.Default;
                }, RxApp.MainThreadScheduler);
        }
        /// <summary>
        /// The message box view is built as soon as the handler is called, but it is only shown
        /// once the returned observable is subscribed. The output is whatever DialogResult the
        /// box's view model holds after it closes.
        /// </summary>
        private IObservable<Unit> ShowMessageBox(IInteractionContext<MessageBoxArgs, DialogResult> interaction)
        {
            var settingsWindow = new MessageBoxView
            {
                ViewModel = new MessageBoxViewModel(
                    interaction.Input.Header,
                    interaction.Input.Message,
                    interaction.Input.MessageBoxImage,
                    interaction.Input.Buttons,
                    interaction.Input.ButtonStyles)
            };
            return Observable
                .FromAsync(async () =>
                {
                    await settingsWindow.ShowDialog(this);
                    interaction.SetOutput(settingsWindow.ViewModel.DialogResult);
                }
                , RxApp.MainThreadScheduler);
        }
        /// <summary>
        /// Same flow as ShowMessageBox, with an extra option header. The interaction's output
        /// carries only the DialogResult.
        /// </summary>
        private IObservable<Unit> ShowMessageBoxWithCheckbox(IInteractionContext<MessageBoxArgsWithOption, DialogResult> interaction)
        {
            var settingsWindow = new MessageBoxWithCheckboxView
            {
                ViewModel = new MessageBoxWithCheckboxViewModel(
                    interaction.Input.Header,
                    interaction.Input.Message,
                    interaction.Input.MessageBoxImage,
                    interaction.Input.OptionHeader,
                    interaction.Input.Buttons,
                    interaction.Input.ButtonStyles)
            };
            return Observable
                .FromAsync(async () =>
                {
                    await settingsWindow.ShowDialog(this);
                    interaction.SetOutput(settingsWindow.ViewModel.DialogResult);
                }
                , RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Sets the contact list selection to the given index right away and completes at once with
        /// a single Unit.
        /// </summary>
        private IObservable<Unit> SwitchSelectedContact(IInteractionContext<int, Unit> interaction)
        {
            this.contactItemsControl.SelectedIndex = interaction.Input;
            interaction.SetOutput(Unit.Default);
            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// Opens a single-file picker built from the interaction's filters and sends the chosen
        /// local path as output. The picker runs inside this method, before the observable is
        /// returned.
        /// </summary>
        private async Task<IObservable<Unit>> ShowFileDialog(IInteractionContext<FileDialogArgs, string> interaction)
        {
            var input = interaction.Input;
            var topLevel = TopLevel.GetTopLevel(this);
            // The input file name is the default result. It is kept if there is no top level or
            // the user picks nothing.
            string projPath = input.FileName;
            if (topLevel != null)
            {
                List<FilePickerFileType> filters = new();
                foreach (var i in input.Filters)
                {
                    var patterns = new string[i.Extensions.Count];
                    // Each extension gets a wildcard prefix: "txt" becomes "*.txt".
                    for (int j = 0; j < i.Extensions.Count; j++)
                    {
                        patterns[j] = "*." + i.Extensions[j];
                    }
                    var pickerType = new FilePickerFileType(i.FilterName)
                    {
                        Patterns = patterns,
                    };
                    filters.Add(pickerType);
                }

                var pickerOptions = new FilePickerOpenOptions
                {
                    Title = LocalizationUI.Resources.FileDialog_ChooseFile,
                    AllowMultiple = false,
                    FileTypeFilter = filters,
                };
                var files = await topLevel.StorageProvider.OpenFilePickerAsync(pickerOptions);

                // AllowMultiple is false, so only the first file is taken; an empty or null result
                // keeps the default path.
                if (files != null && files.Count > 0)
                {
                    projPath = files[0].Path.LocalPath;
                }
            }
            // The output is set by work scheduled on the main thread scheduler.
            return Observable.Start(() =>
            {
                interaction.SetOutput(projPath);
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// The interaction's own view model instance is given to the window and then returned as
        /// output, so the caller receives the same instance the window worked on.
        /// </summary>
        private IObservable<Unit> ShowMasterTasksWindow(IInteractionContext<MasterTasksViewModel, MasterTasksViewModel> interaction)
        {
            return Observable
                .FromAsync(async () =>
                {
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Blackout", ColorType.Background));
                    blackOut.ZIndex = _zIndexShadow;
                    var settingsWindow =
                        new MasterTasksWindow
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            ViewModel = interaction.Input
                        };
                    try
                    {
                        await settingsWindow.ShowDialog(this);
                    }
                    catch  //Нужно для работы ShowDialog с autocomplete textbox, который показывает всплывающий список
                    {
                    }
                    // Runs whether or not ShowDialog threw, so an output is always set and the
                    // overlay is always reset.
                    interaction.SetOutput(settingsWindow.ViewModel);
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Transparent", ColorType.Background));
                    blackOut.ZIndex = _zIndexTransparent;
                    return Unit.Default;
                }, RxApp.MainThreadScheduler);
        }
    }
}
