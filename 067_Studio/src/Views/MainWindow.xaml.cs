/*
 * Binds a ReactiveUI main view model to the window's controls while the window is activated: the
 * router, menu commands, the sliding settings and about panels, and the dialog interactions. All
 * of these subscriptions are disposed together on deactivation. Keyboard shortcuts come from
 * filtering the window's KeyDown stream into command invocations. Dialog interactions dim the
 * burger menu, show a modal window on the main-thread scheduler, restore the opacity and complete
 * the interaction. Closing is intercepted so that the topmost project screen on the navigation
 * stack can save or discard changes before the window goes away.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ReactiveUI;
using RoutedViewHost = ReactiveUI.RoutedViewHost;
using Studio.UserInformation;
using Studio.ViewModels;
using Studio.ViewModels.Master;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.SettingsScreen;
using Studio.ViewModels.WelcomeScreen;
using Studio.Views.ProjectScreen.Tools;
using Studio.Views.SettingsScreen;
using UI.Controls;
using Application = System.Windows.Application;
using Studio.LocalizationUI;
using Studio.Views.Master;
using Studio.Views.GPT;
using Studio.ViewModels.GPT;

namespace Studio.Views
{
    [SingleInstanceView]
    public partial class MainWindow : ReactiveWindow<MainViewModel>
    {
        public MainWindow()
        {
            // Named elements such as RoutedViewHost and BurgerMenu only exist after this call, so
            // it must run before the bindings below.
            InitializeComponent();

            // Every subscription in this block is added to d, so all of them are torn down when
            // the window deactivates and rebuilt if it activates again.
            this.WhenActivated(
                d =>
                {
                    // Observable.Start runs immediately on the default scheduler without needing a
                    // subscriber. Discarding the result still runs the startup check off the UI
                    // thread, but any exception it throws stays inside the returned observable.
                    _ = Observable.Start(CheckInformationData);

                    //Router
                    this.OneWayBind(ViewModel, vm => vm.Router, v => v.RoutedViewHost.Router)
                        .DisposeWith(d);

                    //Bind Navigation Commands
                    this.OneWayBind(ViewModel, vm => vm.NavigateToWelcomeScreen, v => v.BackToHomeButton.SelectionCommand)
                        .DisposeWith(d);

                    // Each menu item gets its command and a separate enabled flag, so the item's
                    // IsEnabled follows the view model's Can* property and not only the command's
                    // own CanExecute.
                    this.OneWayBind(ViewModel, vm => vm.Save, v => v.SaveHamburgerItem.SelectionCommand)
                        .DisposeWith(d);
                    this.OneWayBind(ViewModel, vm => vm.CanSave, v => v.SaveHamburgerItem.IsEnabled)
                        .DisposeWith(d);

                    this.OneWayBind(ViewModel, vm => vm.SaveAs, v => v.SaveAsHamburgerItem.SelectionCommand)
                        .DisposeWith(d);
                    this.OneWayBind(ViewModel, vm => vm.CanSaveAs, v => v.SaveAsHamburgerItem.IsEnabled)
                        .DisposeWith(d);

                    this.OneWayBind(ViewModel, vm => vm.OpenFile, v => v.OpenHamburgerItem.SelectionCommand)
                        .DisposeWith(d);
                    this.OneWayBind(ViewModel, vm => vm.CanOpenFile, v => v.OpenHamburgerItem.IsEnabled)
                        .DisposeWith(d);

                    this.OneWayBind(ViewModel, vm => vm.CreateNew, v => v.NewHamburgerItem.SelectionCommand)
                        .DisposeWith(d);
                    this.OneWayBind(ViewModel, vm => vm.CanCreateNew, v => v.NewHamburgerItem.IsEnabled)
                        .DisposeWith(d);

                    // The connection and settings items have no IsEnabled binding here, so their
                    // enabled state comes only from the control and the command.
                    this.OneWayBind(ViewModel, vm => vm.ConnectToMaster, v => v.MasterConnectionItem.SelectionCommand)
                        .DisposeWith(d);

                    this.OneWayBind(ViewModel, vm => vm.ConnectToGpt, v => v.GptConnectionItem.SelectionCommand)
                        .DisposeWith(d);

                    this.OneWayBind(ViewModel, vm => vm.OpenSettingsScreen, v => v.OpenSettingsHamburgerItem.SelectionCommand)
                        .DisposeWith(d);

                    this.OneWayBind(ViewModel, vm => vm.OpenHotkeyWindow, v => v.OpenHotkeyInfoHamburgerItem.SelectionCommand)
                        .DisposeWith(d);

                    //Bind Sliding Panels
                    this.Bind(ViewModel, vm => vm.SettingsScreenViewModel.IsShowed, v => v.SettingsPanel.IsShowed)
                        .DisposeWith(d);
                    // The whole settings view model object is bound two-way, so replacing it on
                    // either side swaps what the embedded view shows.
                    this.Bind(ViewModel, vm => vm.SettingsScreenViewModel, v => v.SettingsView.ViewModel)
                        .DisposeWith(d);

                    this.Bind(ViewModel, vm => vm.AboutProductViewModel.IsShowed, v => v.AboutProductPanel.IsShowed)
                        .DisposeWith(d);
                    this.Bind(ViewModel, vm => vm.AboutProductViewModel, v => v.AboutProductView.ViewModel)
                        .DisposeWith(d);

                    //Burger menu visibility
                    this.WhenAnyObservable(v => v.ViewModel.Router.CurrentViewModel)
                        .Where(currentViewModel => currentViewModel != null)
                        .Subscribe(currentViewModel =>
                        {
                            // The sidebar is hidden only while the welcome screen is current. Null
                            // values are filtered out above, so emptying the stack keeps the last
                            // visibility.
                            BurgerMenu.SidebarVisibility = currentViewModel is WelcomeScreenViewModel ? Visibility.Collapsed : Visibility.Visible;
                        })
                        .DisposeWith(d);

                    //Register to interaction for show dialogs
                    this.BindInteraction(ViewModel, vm => vm.ShowMasterConnectionDialog, ShowMasterConnectionDialogHandlerImpl)
                        .DisposeWith(d);

                    // Each interaction handler below shows its window and then calls SetOutput,
                    // which lets the view model's Handle call finish.
                    this.BindInteraction(ViewModel, vm => vm.ShowGptConnectionDialog, ShowGptConnectionDialogHandlerImpl)
                        .DisposeWith(d);

                    this.BindInteraction(ViewModel, vm => vm.ShowHotckeyInformation, OpenHotkeyWindowImpl)
                        .DisposeWith(d);

                    //bind hotkeys
                    var keyDown = this.Events().KeyDown;

                    //esc
                    keyDown
                        .Where(args => args.Key == Key.Escape)
                        .Select(_ => Unit.Default)
                        .InvokeCommand(this, x => x.ViewModel.ReturnToPreviousScreen)
                        .DisposeWith(d);

                    //f1 - open kb
                    keyDown
                        .Where(args => args.Key == Key.F1)
                        .Select(_ => Unit.Default)
                        .InvokeCommand(this, x => x.ViewModel.OpenKnowledgeBase)
                        .DisposeWith(d);

                    //ctrl+shift+s
                    keyDown
                        .Where(args => args.KeyboardDevice.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && args.Key == Key.S)
                        .Select(_ => Unit.Default)
                        .InvokeCommand(this, x => x.ViewModel.SaveAs)
                        .DisposeWith(d);

                    // The modifiers must equal Control exactly. Ctrl+Shift+S reports
                    // Control|Shift, so it reaches only the SaveAs filter above and does not also
                    // fire Save.
                    var ctrlDown = keyDown.Where(args => args.KeyboardDevice.Modifiers == ModifierKeys.Control);

                    //ctrl+i
                    ctrlDown
                        .Where(args => args.Key == Key.I)
                        .Select(_ => Unit.Default)
                        .InvokeCommand(this, x => x.ViewModel.OpenAboutWindow)
                        .DisposeWith(d);

                    //ctrl+s
                    ctrlDown
                        .Where(args => args.Key == Key.S)
                        .Select(_ => Unit.Default)
                        .InvokeCommand(this, x => x.ViewModel.Save)
                        .DisposeWith(d);

                    //ctrl+o
                    ctrlDown
                        .Where(args => args.Key == Key.O)
                        .Select(_ => Unit.Default)
                        .InvokeCommand(this, x => x.ViewModel.OpenFile)
                        .DisposeWith(d);

                    //ctrl+n
                    ctrlDown
                        .Where(args => args.Key == Key.N)
                        .Select(_ => Unit.Default)
                        .InvokeCommand(this, x => x.ViewModel.CreateNew)
                        .DisposeWith(d);

                    //ctrl+h
                    ctrlDown
                        .Where(args => args.Key == Key.H)
                        .Select(_ => Unit.Default)
                        .Subscribe(_ => OpenHotckeyWindow())
                        .DisposeWith(d);

                    // Closing fires on the UI thread, and e.Cancel has to be decided before this
                    // handler returns.
                    this.Events().Closing.Subscribe(
                        e =>
                        {
                            // When CanClose is set, no save prompt is shown and closing proceeds.
                            if (CanClose)
                                return;

                            // The stack is walked from the top down, and only the first project
                            // screen found is asked. For example, with [Welcome, ProjectA,
                            // Settings] the walk skips Settings, prompts ProjectA and stops.
                            for (int i = ViewModel.Router.NavigationStack.Count - 1; i >= 0; i--)
                            {
                                if (ViewModel.Router.NavigationStack[i] is not ProjectScreenViewModel projectScreenViewModel) 
                                    continue;

                                // The command does its work once the Subscribe below attaches to
                                // this execution.
                                var execution = projectScreenViewModel.SaveOrDiscardChanges.Execute();
                                // A nested dispatcher frame keeps the UI responsive while the
                                // handler waits synchronously for the command's result.
                                DispatcherFrame dispatcherFrame = new DispatcherFrame();

                                execution
                                    .Take(1)
                                    .Subscribe(result =>
                                    {
                                        // A false result cancels the close and a true result lets
                                        // it continue. Clearing Continue then ends the nested
                                        // loop.
                                        e.Cancel = !result;
                                        dispatcherFrame.Continue = false;
                                    });

                                // PushFrame blocks here, still pumping messages, until the
                                // subscription above sets Continue to false.
                                Dispatcher.PushFrame(dispatcherFrame);
                                break;
                            }
                        }
                    ).DisposeWith(d);
                }
            );
        }

        /// <summary>Set on dispatcher shutdown so the save-or-discard guard below does not block closing.</summary>
        public bool CanClose { get; set; }

        /// <summary>
        /// Runs on a background thread through Observable.Start and passes this window to the
        /// information manager.
        /// </summary>
        private void CheckInformationData() => InformationManager.OnApplicationStartUp(this);

        private IObservable<Unit> ShowMasterConnectionDialogHandlerImpl(IInteractionContext<MasterConnectionHostViewModel, Unit> interaction)
        {
            // The dialog's owner is this window, so it stays above it. Its view model is the
            // interaction's input.
            var connectionDialog = new MasterConnectionHostWindow
            {
                Owner = this,
                ViewModel = interaction.Input,
                Title = Messages.MessageBox_MasterConnection_Title
            };

            // Scheduling on RxApp.MainThreadScheduler keeps the dialog on the UI thread.
            // ShowDialog blocks until the dialog closes, so un-dimming, saving settings and
            // SetOutput all happen after the user is done.
            return Observable.Start(() =>
            {
                BlurEffect();

                connectionDialog.ShowDialog();

                UnBlurEffect();

                // Application settings are saved after every close of this dialog, whatever the
                // user did in it.
                Settings.ApplicationSettings.Default.Save();

                interaction.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Uses the same flow as the master dialog but sets no title and does not save application
        /// settings.
        /// </summary>
        private IObservable<Unit> ShowGptConnectionDialogHandlerImpl(IInteractionContext<GptConnectionConfigurationViewModel, Unit> interaction)
        {
            var connectionDialog = new GptConnectionConfigurationView
            {
                Owner = this,
                ViewModel = interaction.Input
            };

            return Observable.Start(() =>
            {
                BlurEffect();

                connectionDialog.ShowDialog();

                UnBlurEffect();

                interaction.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Dims the menu and returns a disposable that restores full opacity, so a caller can wrap
        /// the dimmed period in a using block.
        /// </summary>
        internal IDisposable BlurContent()
        {
            BurgerMenu.Opacity = 0.5;

            return Disposable.Create(() =>
            {
                BurgerMenu.Opacity = 1;
            });
        }

        /// <summary>
        /// The same dimming as BlurContent without a disposable, so each call needs a matching
        /// UnBlurEffect.
        /// </summary>
        internal void BlurEffect()
        {
            BurgerMenu.Opacity = 0.5;
        }

        internal void UnBlurEffect()
        {
            BurgerMenu.Opacity = 1;
        }

        /// <summary>
        /// The view model's hotkey interaction reuses the same single-window logic as the Ctrl+H
        /// shortcut.
        /// </summary>
        private IObservable<Unit> OpenHotkeyWindowImpl(IInteractionContext<Unit, Unit> interaction)
        {
            return Observable.Start(() =>
            {
                OpenHotckeyWindow();

                interaction.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        private void OpenHotckeyWindow()
        {
            // A true result means no HotkeysInfo window with this title is open. Otherwise the
            // existing one has already been brought forward, so repeated requests do not stack
            // duplicates.
            if (IsWindowClose<HotkeysInfo>(UIElements.EvvivioHotkeys_Title))
            {
                // Show is non-modal, so the hotkey list can stay open beside the main window.
                new HotkeysInfo {Title = UIElements.EvvivioHotkeys_Title}.Show();
            }
        }

        /// <summary>
        /// Returns true when no open window of type T has the given title, and true at once for a
        /// null or empty title. When a match exists, it restores and activates that window as a
        /// side effect and returns false.
        /// </summary>
        private bool IsWindowClose<T>(string title = "") where T : Window
        {
            if (string.IsNullOrEmpty(title))
            {
                return true;
            }

            // The title must match exactly (an ordinal comparison), so a localized title that
            // changes at runtime would not match an already open window.
            var window = Application.Current.Windows.OfType<T>().FirstOrDefault(w => w.Title.Equals(title));

            if (window != null)
            {
                // Activate does not un-minimize a window, so the state is reset first to make it
                // visible.
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                window.Activate();

                return false;
            }

            return true;
        }
    }
}
