/*
 * Shows the selected master task contact. On activation it binds the view model's text, launch
 * date, icon bytes, status and permission flags to named controls, and wires the context-menu
 * items to view-model commands. All bindings are disposed together when the view deactivates. One
 * button toggles its context flyout from either a left click or a right-button press. Task
 * statuses are turned into canvas icons looked up from the view's resources.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Core.ViewModels.Contacts.Tasks;
using System.Reactive.Disposables;
using System.IO;
using System.Threading;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using TaskStatus = Runner.Core.Statuses.TaskStatus;

namespace Runner.Views.Contacts.Tasks
{
    [ViewContractAttribute("SelectedTaskContact")]
    public partial class SelectedMasterTaskContactView : ReactiveUserControl<MasterTaskContactViewModel>
    {
        public SelectedMasterTaskContactView()
        {
            InitializeComponent();
            
            // Both handlers lead to the same toggle: Click serves the ordinary click, while
            // PointerPressed only acts when the right button is down.
            showMenuButton.Click += ShowMenuButton_Click;      
            showMenuButton.PointerPressed += ShowMenuButton_PointerPressed;

            // The UI culture is captured once, at construction, so launch dates are formatted with
            // the culture of the thread that built the view, not any later change to it.
            var currentCulture = Thread.CurrentThread.CurrentUICulture;

            // Every binding registered with d is disposed on deactivation, so activating the view
            // again rebuilds the bindings without stacking duplicates.
            this.WhenActivated(d =>
            {
                // contact name
                this.OneWayBind(ViewModel,
                       vm => vm.DisplayName,
                       v => v.contactDisplayNameTextBlock.Text)
                       .DisposeWith(d);

                // contact description
                this.OneWayBind(ViewModel,
                    vm => vm.Description,
                    v => v.descriptionContactTextBlock.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.AdditionalInfo,
                    v => v.contactAdditionalInfoTextBlock.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.MasterConnectionInfo,
                    v => v.masterConnectionInfoTextBlock.Text)
                    .DisposeWith(d);

                // The description border is hidden for a null or empty description; for example,
                // an empty string gives IsVisible false.
                this.OneWayBind(ViewModel,
                        vm => vm.Description,
                        v => v.descriptionBorder.IsVisible,
                        description => !string.IsNullOrEmpty(description))
                    .DisposeWith(d);

                // last launch date
                this.OneWayBind(ViewModel,
                    vm => vm.LastLaunchDateTime,
                    v => v.lastLaunchDateTextBlockRun.Text,
                     date => (date)?.ToString("dd MMMM HH:mm", currentCulture) ?? string.Empty)
                    .DisposeWith(d);

                // visibility of last launch date
                this.OneWayBind(ViewModel,
                    vm => vm.LastLaunchDateTime,
                    v => v.lastLaunchDateLabelTextBlock.IsVisible,
                     date => date.HasValue)
                    .DisposeWith(d);
                
                // Together with the label binding above, a null LastLaunchDateTime hides the whole
                // launch block. A set date uses "dd MMMM HH:mm" in the captured culture, so 5
                // March at 14:07 reads "05 March 14:07" under an English culture.
                this.OneWayBind(ViewModel,
                    vm => vm.LastLaunchDateTime,
                    v => v.lastLaunchBorder.IsVisible,
                    date => date.HasValue)
                    .DisposeWith(d);
                
                // Each change of ContactIcon wraps the raw bytes in a MemoryStream and decodes
                // them into a new Bitmap for the image.
                this.OneWayBind(ViewModel,
                        vm => vm.ContactIcon,
                        v => v.contactIcon.Source,
                        value => new Bitmap(new MemoryStream(value)))
                    .DisposeWith(d);
                
                // The same Canvas resource instance is handed out on every call; each view loads
                // its own resources, so two views showing one status parent different canvases.
                this.OneWayBind(ViewModel,
                    vm => vm.TaskStatus,
                    v => v.contactStatusIcon.Child,
                    (TaskStatus status) => GetIconCanvas(status))
                   .DisposeWith(d);
                
                // The four permission flags each set one menu item's IsEnabled on their own,
                // alongside the command bindings below.
                this.OneWayBind(ViewModel, 
                        vm => vm.CanEditContact, 
                        v => v.EditContactMenuItem.IsEnabled)
                    .DisposeWith(d);
                
                this.OneWayBind(ViewModel, 
                        vm => vm.CanDeleteContact, 
                        v => v.RemoveContactMenuItem.IsEnabled)
                    .DisposeWith(d);
                
                this.OneWayBind(ViewModel, 
                        vm => vm.CanClearHistory, 
                        v => v.ClearContactHistoryMenuItem.IsEnabled)
                    .DisposeWith(d);
                
                this.OneWayBind(ViewModel, 
                        vm => vm.CanOpenHistoryFolder, 
                        v => v.OpenHistoryFolderMenuItem.IsEnabled)
                    .DisposeWith(d);

                // bind command for context menu
                this.BindCommand(ViewModel,
                        vm => vm.EditContactCommand,
                        v => v.EditContactMenuItem)
                    .DisposeWith(d);
                
                this.BindCommand(ViewModel,
                        vm => vm.RemoveContactCommand,
                        v => v.RemoveContactMenuItem)
                    .DisposeWith(d);
                
                this.BindCommand(ViewModel,
                        vm => vm.ClearContactHistoryCommand,
                        v => v.ClearContactHistoryMenuItem)
                    .DisposeWith(d);

                this.BindCommand(ViewModel,
                        vm => vm.OpenHistoryFolderCommand,
                        v => v.OpenHistoryFolderMenuItem)
                    .DisposeWith(d);
                
                // Unlike the other four menu items, this one has no IsEnabled flag bound here.
                this.BindCommand(ViewModel,
                        vm => vm.OpenProjectFolderCommand,
                        v => v.OpenProjectFolderMenuItem)
                    .DisposeWith(d);
            });
        }
        /// <summary>
        /// Nothing happens unless the sender is a Button.
        /// </summary>
        private void ShowMenuButton_Click(object? sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                ShowOrHideFlyoutMenu(btn);
            }
        }
        
        private void ShowMenuButton_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // The point is taken relative to the sender, and only a right-button press opens or
            // closes the menu here.
            var point = e.GetCurrentPoint(sender as Visual); 
            if (point.Properties.IsRightButtonPressed && sender is Button button) 
            {
                ShowOrHideFlyoutMenu(button);
            }
        }

        /// <summary>
        /// The null-conditional call makes this do nothing when the button has no ContextMenu set.
        /// </summary>
        public void TryCloseContextMenu()
        {
            showMenuButton.ContextMenu?.Close();
        }
        
        /// <summary>
        /// This is a toggle: an open flyout is hidden and the method returns, a closed one is shown
        /// anchored at the button, and a button with no flyout is left alone.
        /// </summary>
        private void ShowOrHideFlyoutMenu(Button btn)
        {
            var flyout = btn.ContextFlyout;

            if (flyout != null)
            {
                if (flyout.IsOpen)
                {
                    flyout.Hide();
                    return;
                }
                
                flyout.ShowAt(btn);
            }
        }
        
        /// <summary>
        /// Each listed status picks its own canvas resource key. Because of the "as Canvas" cast, a
        /// missing resource or one that is not a Canvas yields null, which leaves the status icon's
        /// child empty.
        /// </summary>
        private Canvas GetIconCanvas(TaskStatus status)
        {
            Canvas iconCanvas;

            switch (status)
            {
                case TaskStatus.Failed:
                    iconCanvas = this.FindResource("CanvasFailedIcon") as Canvas;
                    break;
                case TaskStatus.Complete:
                    iconCanvas = this.FindResource("CanvasCompleteIcon") as Canvas;
                    break;
                case TaskStatus.Waiting:
                    iconCanvas = this.FindResource("CanvasWaitingIcon") as Canvas;
                    break;
                case TaskStatus.Inactive:
                    iconCanvas = this.FindResource("CanvasInactiveIcon") as Canvas;
                    break;
                case TaskStatus.Running:
                    iconCanvas = this.FindResource("CanvasRunningIcon") as Canvas;
                    break;
                case TaskStatus.Ready:
                    iconCanvas = this.FindResource("CanvasReadyIcon") as Canvas;
                    break;
                case TaskStatus.Canceled:
                    iconCanvas = this.FindResource("CanvasCanceledIcon") as Canvas;
                    break;
                // Any status value not listed above falls back to the complete icon.
                default:
                    iconCanvas = this.FindResource("CanvasCompleteIcon") as Canvas;
                    break;
            }
            
            return iconCanvas;
        }
    }
}
