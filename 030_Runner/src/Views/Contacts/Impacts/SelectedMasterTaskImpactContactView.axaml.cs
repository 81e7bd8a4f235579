/*
 * Displays one contact's state inside a master task impact and gives it a menu of contact actions.
 * The constructor runs InitializeComponent first, which loads the markup and fills the control
 * fields by name. Only after that can it attach the menu-button handlers and set up the bindings.
 * Each time the view is activated, it binds view-model properties and commands to those controls,
 * and the bindings are disposed when it is deactivated. The task status is turned into an icon
 * canvas taken from resources, and both a click and a right-button press on the menu button toggle
 * its context flyout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Converters;
using Runner.Core.Model.Contacts.Impacts;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Core.Statuses;
using System.Globalization;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;

namespace Runner.Views.Contacts.Impacts;
public class SelectedMasterTaskImpactContactView : ReactiveUserControl<MasterTaskImpactContactViewModel>
{
    internal Image contactIcon;
    internal Viewbox contactStatusIcon;
    internal Ellipse contactHoleIcon;
    internal TextBlock contactDisplayNameTextBlock;
    internal TextBlock contactAdditionalInfoTextBlock;
    internal Border descriptionBorder;
    internal TextBlock descriptionContactTextBlock;
    internal Border lastLaunchBorder;
    internal TextBlock lastLaunchDateLabelTextBlock;
    internal Avalonia.Controls.Documents.Run lastLaunchDateTextBlockRun;
    internal Button showMenuButton;
    internal MenuItem OpenHistoryFolderMenuItem;
    internal MenuItem ClearContactHistoryMenuItem;
    internal MenuItem EditContactMenuItem;
    internal MenuItem RemoveContactMenuItem;

    public SelectedMasterTaskImpactContactView()
    {
        InitializeComponent();

        // Both handlers lead to the same toggle; the pointer handler reacts only to the right
        // button.
        showMenuButton.Click += ShowMenuButton_Click;
        showMenuButton.PointerPressed += ShowMenuButton_PointerPressed;

        // The culture is read once here, so every later date is formatted with this UI culture
        // even if the thread culture changes afterwards.
        CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

        // The bindings are rebuilt on each activation and released through d on deactivation, so
        // they do not pile up across repeated activations.
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.DisplayName, v => v.contactDisplayNameTextBlock.Text)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.Contact.MasterContactDisplayName, v => v.contactAdditionalInfoTextBlock.Text)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.ContactIcon, v => v.contactIcon.Source, value => value.ConvertByteArrayToBitmap())
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.Description, v => v.descriptionContactTextBlock.Text)
                .DisposeWith(d);

            // A null or empty description hides the whole border, not just its text.
            this.OneWayBind(ViewModel, vm => vm.Description, v => v.descriptionBorder.IsVisible,
                description => !string.IsNullOrEmpty(description))
                .DisposeWith(d);

            // The format gives day, full month name and 24-hour time; a null date gives empty
            // text, and the two bindings below also hide the label and border.
            this.OneWayBind(ViewModel, vm => vm.LastLaunchDateTime, v => v.lastLaunchDateTextBlockRun.Text,
                date => date?.ToString("dd MMMM HH:mm", culture) ?? string.Empty)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.LastLaunchDateTime, v => v.lastLaunchDateLabelTextBlock.IsVisible,
                date => date != null)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.LastLaunchDateTime, v => v.lastLaunchBorder.IsVisible,
                date => date != null)
                .DisposeWith(d);

            // InProcess is the one status for which GetIconCanvas returns null, so the status
            // viewbox is empty and this ellipse is shown instead.
            this.OneWayBind(ViewModel, vm => vm.TaskStatus, v => v.contactHoleIcon.IsVisible,
                value => value == MasterTaskImpactStatus.InProcess)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.TaskStatus, v => v.contactStatusIcon.Child,
                    status => GetIconCanvas(status))
                .DisposeWith(d);

            // Enabled state is bound on its own, apart from the command binding that follows.
            this.OneWayBind(ViewModel, vm => vm.CanEditContact, v => v.EditContactMenuItem.IsEnabled)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.EditContactCommand, v => v.EditContactMenuItem)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.CanClearHistory, v => v.ClearContactHistoryMenuItem.IsEnabled)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.CanOpenHistoryFolder, v => v.OpenHistoryFolderMenuItem.IsEnabled)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.ClearContactHistoryCommand, v => v.ClearContactHistoryMenuItem)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.CanDeleteContact, v => v.RemoveContactMenuItem.IsEnabled)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.RemoveContactCommand, v => v.RemoveContactMenuItem)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.OpenHistoryFolderCommand, v => v.OpenHistoryFolderMenuItem)
                .DisposeWith(d);
        });
    }


    private void ShowMenuButton_Click(object? sender, RoutedEventArgs e)
    {
        if (sender is Button btn)
        {
            ShowOrHideFlyoutMenu(btn);
        }
    }

    private void ShowMenuButton_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // If sender is not a Visual, the cast yields null and the point is taken without a
        // reference visual.
        if (e.GetCurrentPoint(sender as Visual).Properties.IsRightButtonPressed &&
            sender is Button btn)
        {
            ShowOrHideFlyoutMenu(btn);
        }
    }

    private void ShowOrHideFlyoutMenu(Button btn)
    {
        // A button without a ContextFlyout is ignored; otherwise each call flips the flyout
        // between open and closed.
        if (btn.ContextFlyout is FlyoutBase menu)
        {
            if (menu.IsOpen)
            {
                menu.Hide();
            }
            else
            {
                menu.ShowAt(btn);
            }
        }
    }

    /// <summary>
    /// Each status is mapped to a resource key; a missing key, a resource that is not a Canvas,
    /// InProcess, or an unlisted status all give null, which leaves the status viewbox without a
    /// child.
    /// </summary>
    private Avalonia.Controls.Canvas? GetIconCanvas(MasterTaskImpactStatus status)
    {
        return status switch
        {
            MasterTaskImpactStatus.Inactive => this.FindResource("CanvasInactiveIcon") as Avalonia.Controls.Canvas,
            MasterTaskImpactStatus.InProcess => null,
            MasterTaskImpactStatus.Running => this.FindResource("CanvasRunningIcon") as Avalonia.Controls.Canvas,
            MasterTaskImpactStatus.Complete => this.FindResource("CanvasCompleteIcon") as Avalonia.Controls.Canvas,
            MasterTaskImpactStatus.Failed => this.FindResource("CanvasFailedIcon") as Avalonia.Controls.Canvas,
            MasterTaskImpactStatus.TimedOut => this.FindResource("CanvasTimedOutIcon") as Avalonia.Controls.Canvas,
            MasterTaskImpactStatus.Canceled => this.FindResource("CanvasCanceledIcon") as Avalonia.Controls.Canvas,
            MasterTaskImpactStatus.InQueue => this.FindResource("CanvasInQueueIcon") as Avalonia.Controls.Canvas,
            _ => null
        };
    }

    /// <summary>
    /// Passing false skips loading the markup. Each field is then looked up by its name in the name
    /// scope; if there is no scope or no match, the field is null, and the constructor's handler
    /// setup would then fail on showMenuButton.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        contactIcon = this.FindNameScope()?.Find<Image>("contactIcon");
        contactStatusIcon = this.FindNameScope()?.Find<Viewbox>("contactStatusIcon");
        contactHoleIcon = this.FindNameScope()?.Find<Ellipse>("contactHoleIcon");
        contactDisplayNameTextBlock = this.FindNameScope()?.Find<TextBlock>("contactDisplayNameTextBlock");
        contactAdditionalInfoTextBlock = this.FindNameScope()?.Find<TextBlock>("contactAdditionalInfoTextBlock");
        descriptionBorder = this.FindNameScope()?.Find<Border>("descriptionBorder");
        descriptionContactTextBlock = this.FindNameScope()?.Find<TextBlock>("descriptionContactTextBlock");
        lastLaunchBorder = this.FindNameScope()?.Find<Border>("lastLaunchBorder");
        lastLaunchDateLabelTextBlock = this.FindNameScope()?.Find<TextBlock>("lastLaunchDateLabelTextBlock");
        lastLaunchDateTextBlockRun = this.FindNameScope()?.Find<Avalonia.Controls.Documents.Run>("lastLaunchDateTextBlockRun");
        showMenuButton = this.FindNameScope()?.Find<Button>("showMenuButton");
        OpenHistoryFolderMenuItem = this.FindNameScope()?.Find<MenuItem>("OpenHistoryFolderMenuItem");
        ClearContactHistoryMenuItem = this.FindNameScope()?.Find<MenuItem>("ClearContactHistoryMenuItem");
        EditContactMenuItem = this.FindNameScope()?.Find<MenuItem>("EditContactMenuItem");
        RemoveContactMenuItem = this.FindNameScope()?.Find<MenuItem>("RemoveContactMenuItem");
    }
}
