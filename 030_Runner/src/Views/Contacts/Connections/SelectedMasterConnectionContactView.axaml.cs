/*
 * Shows one contact row with its display name, address and connection-status icon, and offers a
 * menu of edit, remove, clear-history and open-history-folder actions. The constructor first loads
 * the markup and looks up the named controls, then hooks the menu button's events. Those handlers
 * need showMenuButton to be set. Bindings to the view model are made on activation and disposed
 * together on deactivation. A left click or a right press on the menu button toggles the same
 * ContextFlyout.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Core.Statuses;
using Runner.Core.ViewModels.Contacts.Connections;
using System.Reactive.Disposables;
using Avalonia.Input;

namespace Runner.Views.Contacts.Connections
{
    public class SelectedMasterConnectionContactView : ReactiveUserControl<ConnectionContactViewModel>
    {
        /// <summary>
        /// Each field is filled by name lookup in InitializeComponent and stays null if the markup
        /// has no control with that name.
        /// </summary>
        internal StackPanel ContactStackPanel;
        internal Image contactIcon;
        internal Viewbox contactStatusIcon;
        internal TextBlock contactDisplayNameTextBlock;
        internal TextBlock addressTextBlock;
        internal Button showMenuButton;
        internal MenuItem OpenHistoryFolderMenuItem;
        internal MenuItem ClearContactHistoryMenuItem;
        internal MenuItem EditContactMenuItem;
        internal MenuItem RemoveContactMenuItem;
        public SelectedMasterConnectionContactView()
        {
            InitializeComponent();

            // This must come after InitializeComponent, because showMenuButton is null until the
            // lookup runs.
            showMenuButton.Click += ShowMenuButton_Click;
            showMenuButton.PointerPressed += ShowMenuButton_PointerPressed;

            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.DisplayName, v => v.contactDisplayNameTextBlock.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Address, v => v.addressTextBlock.Text).DisposeWith(d);
                // The converter swaps the Viewbox child for a resource canvas whenever
                // ConnectionStatus changes.
                this.OneWayBind(ViewModel, vm => vm.ConnectionStatus, v => v.contactStatusIcon.Child, status => GetIconCanvas(status)).DisposeWith(d);
                // These flags gate the menu items separately from the commands bound below.
                this.OneWayBind(ViewModel, vm => vm.CanEditContact, v => v.EditContactMenuItem.IsEnabled).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.CanDeleteContact, v => v.RemoveContactMenuItem.IsEnabled).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.CanClearHistory, v => v.ClearContactHistoryMenuItem.IsEnabled).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.CanOpenHistoryFolder, v => v.OpenHistoryFolderMenuItem.IsEnabled).DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.EditContactCommand, v => v.EditContactMenuItem).DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.RemoveContactCommand, v => v.RemoveContactMenuItem).DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.ClearContactHistoryCommand, v => v.ClearContactHistoryMenuItem).DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.OpenHistoryFolderCommand, v => v.OpenHistoryFolderMenuItem).DisposeWith(d);

            });
        }

        private void ShowMenuButton_Click(object? sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                ShowOrHideFlyoutMenu(btn);
            }
        }

        /// <summary>
        /// Only a right press toggles the flyout here; a left click reaches it through the Click
        /// handler.
        /// </summary>
        private void ShowMenuButton_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            var point = e.GetCurrentPoint(sender as Avalonia.Visual);

            if (point.Properties.IsRightButtonPressed && sender is Button)
            {
                ShowOrHideFlyoutMenu(sender as Button);
            }
        }

        /// <summary>
        /// Closes the button's ContextMenu if one is set, and does nothing when it is null.
        /// </summary>
        public void TryCloseContextMenu()
        {
            showMenuButton.ContextMenu?.Close();
        }

        /// <summary>
        /// An open flyout is hidden and a closed one is shown anchored at the button; without a
        /// ContextFlyout nothing happens.
        /// </summary>
        private void ShowOrHideFlyoutMenu(Button btn)
        {
            FlyoutBase? flyout = btn.ContextFlyout;

            if (flyout is not null)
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
        /// <summary>
        /// For example, Connected yields the CanvasConnectedIcon resource, and any unlisted status
        /// falls back to the connecting icon. The result is null if the resource is missing or is
        /// not a Canvas.
        /// </summary>
        private Canvas GetIconCanvas(ConnectionStatus status)
        {
            return status switch
            {
                ConnectionStatus.Connected => this.FindResource("CanvasConnectedIcon") as Canvas,
                ConnectionStatus.Connecting => this.FindResource("CanvasConnectingIcon") as Canvas,
                ConnectionStatus.Disconnected => this.FindResource("CanvasDisconnectedIcon") as Canvas,
                ConnectionStatus.Inactive => this.FindResource("CanvasInactiveIcon") as Canvas,
                _ => this.FindResource("CanvasConnectingIcon") as Canvas,
            };
        }
        /// <summary>
        /// Passing false skips loading the markup, so the lookups see only what is already in the
        /// name scope; if there is no name scope, every field becomes null.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }

            ContactStackPanel = this.FindNameScope()?.Find<StackPanel>("ContactStackPanel");

            contactIcon = this.FindNameScope()?.Find<Image>("contactIcon");

            contactStatusIcon = this.FindNameScope()?.Find<Viewbox>("contactStatusIcon");

            contactDisplayNameTextBlock = this.FindNameScope()?.Find<TextBlock>("contactDisplayNameTextBlock");

            addressTextBlock = this.FindNameScope()?.Find<TextBlock>("addressTextBlock");

            showMenuButton = this.FindNameScope()?.Find<Button>("showMenuButton");

            OpenHistoryFolderMenuItem = this.FindNameScope()?.Find<MenuItem>("OpenHistoryFolderMenuItem");

            ClearContactHistoryMenuItem = this.FindNameScope()?.Find<MenuItem>("ClearContactHistoryMenuItem");

            EditContactMenuItem = this.FindNameScope()?.Find<MenuItem>("EditContactMenuItem");

            RemoveContactMenuItem = this.FindNameScope()?.Find<MenuItem>("RemoveContactMenuItem");
        }
    }
}
