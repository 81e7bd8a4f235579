/*
 * A ReactiveUI view for one selected local task contact. The constructor loads the XAML and looks
 * up its named controls, then wires the menu button's click and pointer-press events. Once the
 * view is activated, it binds view model values to the text, visibility, icons and menu items, and
 * binds the menu items to commands. All of these bindings are disposed when the view deactivates.
 * Task status changes swap the status viewbox's child for a Canvas taken from the resources, and
 * the menu button opens or closes the button's context flyout.
 */
using System.Diagnostics.CodeAnalysis;
using Runner.Extensions;
using System.IO;
using System.Reactive.Disposables;
using System.Threading;
using System.Reactive.Linq;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Avalonia.Media.Imaging;

using ReactiveUI;
using TaskStatus = Runner.Core.Statuses.TaskStatus;
using Runner.Core.ViewModels.Contacts.Tasks;
using Avalonia.Input;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;


namespace Runner.Views.Contacts.Tasks
{
    /// <summary>
    /// ReactiveUI's view locator picks this view only when it resolves a view with the
    /// "SelectedTaskContact" contract.
    /// </summary>
    [ReactiveUI.ViewContractAttribute("SelectedTaskContact")]
    public class SelectedLocalTaskContactView : ReactiveUserControl<LocalTaskContactViewModel>
    {
        /// <summary>
        /// These fields are filled by InitializeComponent through name-scope lookups, so each one
        /// is null until that call runs.
        /// </summary>
        internal Avalonia.Controls.Shapes.Ellipse CanvasRunningIconEllipse;
        internal Avalonia.Controls.Image contactIcon;
        internal Avalonia.Controls.Viewbox contactStatusIcon;
        internal Avalonia.Controls.TextBlock contactDisplayNameTextBlock;
        internal Avalonia.Controls.TextBlock contactAdditionalInfoTextBlock;
        internal Avalonia.Controls.Border descriptionBorder;
        internal Avalonia.Controls.TextBlock descriptionContactTextBlock;
        internal Avalonia.Controls.Border lastLaunchBorder;
        internal Avalonia.Controls.TextBlock lastLaunchDateLabelTextBlock;
        internal Avalonia.Controls.Documents.Run lastLaunchDateTextBlockRun;
        internal Avalonia.Controls.Button showMenuButton;
        internal Avalonia.Controls.MenuItem OpenHistoryFolderMenuItem;
        internal Avalonia.Controls.MenuItem ClearContactHistoryMenuItem;
        internal Avalonia.Controls.MenuItem OpenProjectFolderMenuItem;
        internal Avalonia.Controls.MenuItem ParametersPropertiesContactMenuItem;
        internal Avalonia.Controls.MenuItem EditContactMenuItem;
        internal Avalonia.Controls.MenuItem RemoveContactMenuItem;

        public SelectedLocalTaskContactView()
        {
            // This must run before the event hookups below, because showMenuButton is only
            // assigned inside it.
            InitializeComponent();
            showMenuButton.Click += ShowMenuButton_Click;
            showMenuButton.PointerPressed += ShowMenuButton_PointerPressed;

            // The UI culture is captured once, here, so every later date format uses the culture
            // current at construction. For example, with en-US a date formats as "05 March 14:30".
            var culture = Thread.CurrentThread.CurrentUICulture;
            // Every binding registered here is added to d, so deactivating the view disposes them
            // all together.
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.DisplayName, v => v.contactDisplayNameTextBlock.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.Description, v => v.descriptionContactTextBlock.Text)
                    .DisposeWith(d);

                // A null or empty description hides the whole border, not only the text.
                this.OneWayBind(ViewModel, vm => vm.Description, v => v.descriptionBorder.IsVisible, description => !string.IsNullOrEmpty(description))
                    .DisposeWith(d);

                // A null date becomes an empty string, and the two bindings that follow hide the
                // label and border in that case.
                this.OneWayBind(ViewModel, vm => vm.LastLaunchDateTime, v => v.lastLaunchDateTextBlockRun.Text, date =>
                    date?.ToString("dd MMMM HH:mm", culture) ?? string.Empty)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.LastLaunchDateTime,
                    v => v.lastLaunchDateLabelTextBlock.IsVisible,
                    date => date != null)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.LastLaunchDateTime,
                    v => v.lastLaunchBorder.IsVisible,
                    date => date != null)
                    .DisposeWith(d);

                // Each change of the icon bytes wraps them in a new MemoryStream and decodes a new
                // Bitmap.
                this.OneWayBind(ViewModel, vm => vm.ContactIcon,
                    v => v.contactIcon.Source,
                    value => new Bitmap(new MemoryStream(value)))
                    .DisposeWith(d);

                // Each status change replaces the viewbox's child with the canvas chosen by
                // GetIconCanvas.
                this.OneWayBind(ViewModel, vm => vm.TaskStatus, v => v.contactStatusIcon.Child, status => GetIconCanvas(status))
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.HasParameters, v => v.ParametersPropertiesContactMenuItem.IsVisible)
                    .DisposeWith(d);
                // The value is inverted, so parameters with errors disable the menu item instead
                // of enabling it.
                this.OneWayBind(ViewModel, vm => vm.HasErrorParameters, v => v.ParametersPropertiesContactMenuItem.IsEnabled, hasError => !hasError)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.CanEditContact, v => v.EditContactMenuItem.IsEnabled)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.CanDeleteContact, v => v.RemoveContactMenuItem.IsEnabled)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.CanClearHistory, v => v.ClearContactHistoryMenuItem.IsEnabled)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.CanOpenHistoryFolder, v => v.OpenHistoryFolderMenuItem.IsEnabled)
                    .DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.HasParameters, v => v.ParametersPropertiesContactMenuItem.IsVisible)
                    .DisposeWith(d);

                // BindCommand ties each menu item to its command, so the item runs the command
                // when clicked.
                this.BindCommand(ViewModel, vm => vm.EditContactCommand, v => v.EditContactMenuItem)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.RemoveContactCommand, v => v.RemoveContactMenuItem)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.ClearContactHistoryCommand, v => v.ClearContactHistoryMenuItem)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.ShowParametersPropertiesWindowCommand, v => v.ParametersPropertiesContactMenuItem)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.OpenHistoryFolderCommand, v => v.OpenHistoryFolderMenuItem)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.OpenProjectFolderCommand, v => v.OpenProjectFolderMenuItem)
                    .DisposeWith(d);

                // This extension call sits inside the activation block, so it runs again on every
                // activation, after the bindings above.
                this.BindOpenPropertyWindowInteraction(ViewModel);
            });
        }

        /// <summary>
        /// A left click on the menu button toggles the flyout.
        /// </summary>
        private void ShowMenuButton_Click(object? sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                ShowOrHideFlyoutMenu(btn);
            }
        }

        /// <summary>
        /// A right-button press also toggles the flyout; other buttons fall through here and are
        /// left to the Click handler.
        /// </summary>
        private void ShowMenuButton_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            if ((e.GetCurrentPoint(sender as Visual).Properties.IsRightButtonPressed) 
                && sender is Button button)
            {
                ShowOrHideFlyoutMenu(sender as Button);
            }
        }

        /// <summary>
        /// This closes the button's ContextMenu if one is set and does nothing when it is null.
        /// </summary>
        public void TryCloseContextMenu()
        {
            this.showMenuButton.ContextMenu?.Close();
        }

        /// <summary>
        /// The flyout opens when closed and hides when open, anchored to the button. If the
        /// button's ContextFlyout is not a FlyoutBase, nothing happens.
        /// </summary>
        private void ShowOrHideFlyoutMenu(Button btn)
        {
            if (btn.ContextFlyout is FlyoutBase flyout)
            {
                if (flyout.IsOpen)
                {
                    flyout.Hide();
                }
                else
                {
                    flyout.ShowAt(btn);
                }
            }
        }

        [SuppressMessage("Blocker Code Smell", "S2479:Whitespace and control characters in string literals should be explicit", Justification = "<Pending>")]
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
                // Any status not listed above falls back to the complete icon, the same resource
                // that Complete uses.
                default:
                    iconCanvas = this.FindResource("CanvasCompleteIcon") as Canvas;
                    break;
            }

            return iconCanvas;
        }

        /// <summary>
        /// With loadXaml false, the XAML is not loaded and only the name lookups run, so the fields
        /// depend on a name scope that already exists.
        /// </summary>
        public void InitializeComponent(bool loadXaml=true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }

            this.CanvasRunningIconEllipse = this.FindNameScope()?.Find<Avalonia.Controls.Shapes.Ellipse>("CanvasRunningIconEllipse");
            this.contactIcon = this.FindNameScope()?.Find<Avalonia.Controls.Image>("contactIcon");
            this.contactStatusIcon = this.FindNameScope()?.Find<Avalonia.Controls.Viewbox>("contactStatusIcon");
            this.contactDisplayNameTextBlock = this.FindNameScope()?.Find<Avalonia.Controls.TextBlock>("contactDisplayNameTextBlock");
            this.contactAdditionalInfoTextBlock = this.FindNameScope()?.Find<Avalonia.Controls.TextBlock>("contactAdditionalInfoTextBlock");
            this.descriptionBorder = this.FindNameScope()?.Find<Avalonia.Controls.Border>("descriptionBorder");
            this.descriptionContactTextBlock = this.FindNameScope()?.Find<Avalonia.Controls.TextBlock>("descriptionContactTextBlock");
            this.lastLaunchBorder = this.FindNameScope()?.Find<Avalonia.Controls.Border>("lastLaunchBorder");
            this.lastLaunchDateLabelTextBlock = this.FindNameScope()?.Find<Avalonia.Controls.TextBlock>("lastLaunchDateLabelTextBlock");
            this.lastLaunchDateTextBlockRun = this.FindNameScope()?.Find<Avalonia.Controls.Documents.Run>("lastLaunchDateTextBlockRun");
            this.showMenuButton = this.FindNameScope()?.Find<Avalonia.Controls.Button>("showMenuButton");
            this.OpenHistoryFolderMenuItem = this.FindNameScope()?.Find<Avalonia.Controls.MenuItem>("OpenHistoryFolderMenuItem");
            this.ClearContactHistoryMenuItem = this.FindNameScope()?.Find<Avalonia.Controls.MenuItem>("ClearContactHistoryMenuItem");
            this.OpenProjectFolderMenuItem = this.FindNameScope()?.Find<Avalonia.Controls.MenuItem>("OpenProjectFolderMenuItem");
            this.ParametersPropertiesContactMenuItem = this.FindNameScope()?.Find<Avalonia.Controls.MenuItem>("ParametersPropertiesContactMenuItem");
            this.EditContactMenuItem = this.FindNameScope()?.Find<Avalonia.Controls.MenuItem>("EditContactMenuItem");
            this.RemoveContactMenuItem = this.FindNameScope()?.Find<Avalonia.Controls.MenuItem>("RemoveContactMenuItem");
        }
    }
}
