/*
 * Builds the main window's whole visual tree in code. It sets borderless window chrome, then fills
 * a five-row, two-column grid with these parts: a title bar, a contacts search-and-add header, the
 * contact list, a chat tab control, a hidden commands list and a task control bar. Each control
 * the window later refers to is kept in a field and registered under its name in one NameScope
 * through Named. That scope is attached to the window and completed only after every element
 * exists. Colors mostly come from BindResource dynamic bindings, so they follow resource changes,
 * and small factory helpers build the repeated buttons and icons.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.ReactiveUI;
using Avalonia.Styling;
using ReactiveUI;
using Runner.Controls;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Custom;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Core.ViewModels.Contacts.Tasks;
using System;
using LocalizedStrings = Runner.LocalizationUI.Resources;
using RunnerContactViewModel = Runner.Core.ViewModels.Contacts.Runner.RunnerContactViewModel;

namespace Runner.Views
{
    [SingleInstanceView]
    public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
    {
        /// <summary>
        /// Fields for the controls created in InitializeComponent; each is also registered in the
        /// window's name scope under the same name.
        /// </summary>
        private Grid dataGrid;
        private Border blackOut;
        private Grid AppTitleBar;
        private Button settingsButton;
        private Button knowledgeBaseButton;
        private Button hideButton;
        private Button windowStateButton;
        private Button closeButton;
        private TextBox contactsSearchTextBox;
        private Button clearSearchButton;
        private Button loadTasksFromMasterButton;
        private Button addNewContactButton;
        private MenuItem AddProject;
        private MenuItem AddLocalProjectMenuItem;
        private MenuItem AddEvvivioMasterProjectMenuItem;
        private MenuItem AddEvvivioMasterConnectionMenuItem;
        private Border ActiveContactPanel;
        private ListBox contactItemsControl;
        private TabControl chatsTabControl;
        private Panel commandsPanel;
        private ListBox commandsListBox;
        /// <summary>
        /// Command rows come in item/button pairs filled by CreateCommandItem's out parameter; both
        /// halves start hidden.
        /// </summary>
        private ListBoxItem startTaskListBoxItem;
        private Button StartTaskListButton;
        private ListBoxItem stopTaskListBoxItem;
        private Button StopTaskListButton;
        private ListBoxItem connectListBoxItem;
        private Button ConnectListButton;
        private ListBoxItem disconnectListBoxItem;
        private Button DisconnectListButton;
        private ListBoxItem loadTasksListBoxItem;
        private Button LoadTasksListButton;
        private ListBoxItem startTaskImpactListBoxItem;
        private Button StartTaskImpactListButton;
        private ListBoxItem cancelTaskImpactListBoxItem;
        private Button CancelTaskImpactListButton;
        private Border TaskControlPanel;
        private Border TaskControlPanelBorderHighlight;
        private Button commandsButton;
        private Viewbox commandsIcon;
        private TextBlock commandsText;
        private Button messageboxButton;
        private TextBox chatTextBox;
        private Button sendMessageButton;
        private SenderAnimationButton senderButtonPresenter;
        private StackPanel commandsButtonsPanel;
        private Button startTaskPanelButton;
        private Button stopTaskPanelButton;

        /// <summary>
        /// Grid rows are 48 (title bar), 64 (headers), * (list and chats), Auto (commands panel)
        /// and 64 (task bar); column 0 is the fixed 374-wide contact column. The contact list spans
        /// rows 2–4 and the chats span rows 2–3, so showing commandsPanel in row 3 takes height
        /// from the chats. A style gives every TabItem zero height and hides it, so chats can only
        /// be switched from code. Contact items pick a template by their view model's runtime type.
        /// Every Named call must run before the final Complete, which closes the scope to further
        /// registrations.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = new NameScope();

            SystemDecorations = SystemDecorations.None;
            Title = "EVVIVIO Runner";
            Classes.Add("altTitleBar");
            Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://Runner/Assets/evvivio-runner-icon.ico")));
            ExtendClientAreaToDecorationsHint = true;
            ExtendClientAreaChromeHints = ExtendClientAreaChromeHints.NoChrome;
            ExtendClientAreaTitleBarHeightHint = -1;
            Background = Brushes.Transparent;
            MinWidth = 1200;
            MinHeight = 450;
            CornerRadius = new CornerRadius(40);
            Template = new FuncControlTemplate<Window>((window, scope) => BuildWindowTemplate());
            Resources.Add("CanvasCrossIcon", BuildCanvasCrossIcon());
            Resources.Add("CanvasBurgerIcon", BuildCanvasBurgerIcon());

            dataGrid = Named(nameScope, new Grid
            {
                Background = Brushes.Transparent,
                RowDefinitions = new RowDefinitions("48,64,*,Auto,64"),
                ColumnDefinitions = new ColumnDefinitions("374,*")
            }, "dataGrid");
            Content = dataGrid;

            blackOut = Named(nameScope, new Border
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Background = Brushes.Transparent,
                Opacity = 0.3
            }, "blackOut");
            Grid.SetColumnSpan(blackOut, 2);
            Grid.SetRow(blackOut, 1);
            Grid.SetRowSpan(blackOut, 4);
            dataGrid.Children.Add(blackOut);

            // Title bar
            AppTitleBar = Named(nameScope, new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto") }, "AppTitleBar");
            Grid.SetRow(AppTitleBar, 0);
            Grid.SetColumnSpan(AppTitleBar, 2);
            dataGrid.Children.Add(AppTitleBar);

            var logoPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };
            BindResource(logoPanel, Panel.BackgroundProperty, "MainBlueColor");
            Grid.SetColumn(logoPanel, 0);
            logoPanel.Children.Add(new Image
            {
                Margin = new Thickness(10, 0, 0, 0),
                Width = 140,
                Source = LoadBitmap("avares://Runner/Assets/LogoAndTitle.png")
            });
            AppTitleBar.Children.Add(logoPanel);

            var titleFiller = new Grid();
            Grid.SetColumn(titleFiller, 1);
            BindResource(titleFiller, Panel.BackgroundProperty, "MainBlueColor");
            AppTitleBar.Children.Add(titleFiller);

            var windowButtonsPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            BindResource(windowButtonsPanel, Panel.BackgroundProperty, "MainBlueColor");
            Grid.SetColumn(windowButtonsPanel, 2);
            AppTitleBar.Children.Add(windowButtonsPanel);

            settingsButton = CreateTitleBarButton(nameScope, "settingsButton", new Thickness(0, 0, 20, 0));
            ToolTip.SetTip(settingsButton, LocalizedStrings.MainWindow_SettingsButton_Tooltip);
            settingsButton.Content = new Image
            {
                Margin = new Thickness(0),
                Width = 16,
                Height = 16,
                Source = LoadBitmap("avares://Runner/Assets/settings.png")
            };
            windowButtonsPanel.Children.Add(settingsButton);

            knowledgeBaseButton = CreateTitleBarButton(nameScope, "knowledgeBaseButton", new Thickness(0, 0, 20, 0));
            ToolTip.SetTip(knowledgeBaseButton, LocalizedStrings.MainWindow_KnowledgeBaseButton_Tooltip);
            knowledgeBaseButton.Content = CreateIconViewbox(16, CreateIconPath("BackgroundContact",
                "M 7 13.3 H 9.1 V 15.4 H 7 V 13.3 M 8.4 1.4 C 12.145 1.554 13.776 5.334 11.55 8.169 C 10.969 8.869 10.031 9.331 9.569 9.919 C 9.1 10.5 9.1 11.2 9.1 11.9 H 7 C 7 10.731 7 9.744 7.469 9.044 C 7.931 8.344 8.869 7.931 9.45 7.469 C 11.144 5.901 10.724 3.682 8.4 3.5 A 2.1 2.1 90 0 0 6.3 5.6 H 4.2 A 4.2 4.2 90 0 1 8.4 1.4 Z"));
            windowButtonsPanel.Children.Add(knowledgeBaseButton);

            hideButton = CreateTitleBarButton(nameScope, "hideButton", new Thickness(0, 0, 20, 0));
            hideButton.Content = new Image
            {
                Margin = new Thickness(0, 10, 0, 0),
                Width = 12,
                Height = 1,
                Source = LoadBitmap("avares://Runner/Assets/hide.png")
            };
            windowButtonsPanel.Children.Add(hideButton);

            windowStateButton = CreateTitleBarButton(nameScope, "windowStateButton", new Thickness(0, 0, 20, 0));
            windowStateButton.Content = new Image
            {
                Margin = new Thickness(0),
                Width = 12,
                Height = 12,
                Source = LoadBitmap("avares://Runner/Assets/ShowFull.png")
            };
            windowButtonsPanel.Children.Add(windowStateButton);

            closeButton = CreateTitleBarButton(nameScope, "closeButton", new Thickness(0, 0, 10, 0));
            closeButton.Content = new Image
            {
                Margin = new Thickness(0),
                Width = 12,
                Height = 12,
                Source = LoadBitmap("avares://Runner/Assets/close.png")
            };
            windowButtonsPanel.Children.Add(closeButton);

            // Contacts header: search and add
            var contactsHeaderBorder = new Border { BorderThickness = new Thickness(0, 0, 0, 1), Background = Brushes.White };
            BindResource(contactsHeaderBorder, Border.BorderBrushProperty, "BackgroundBorders");
            Grid.SetColumn(contactsHeaderBorder, 0);
            Grid.SetRow(contactsHeaderBorder, 1);
            dataGrid.Children.Add(contactsHeaderBorder);

            var contactsHeaderPanel = new StackPanel { Orientation = Orientation.Horizontal };
            contactsHeaderBorder.Child = contactsHeaderPanel;

            var searchPanel = new StackPanel { Height = 32, Margin = new Thickness(16, 0, 16, 0), Orientation = Orientation.Horizontal };
            contactsHeaderPanel.Children.Add(searchPanel);

            var searchBorder = new Border { CornerRadius = new CornerRadius(4) };
            BindResource(searchBorder, Border.BackgroundProperty, "ContactSearchBackground");
            searchPanel.Children.Add(searchBorder);

            var searchGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("24,Auto,24") };
            searchBorder.Child = searchGrid;

            var loupePanel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Right };
            Grid.SetColumn(loupePanel, 0);
            searchGrid.Children.Add(loupePanel);

            var loupeCanvas = new Canvas { Width = 17, Height = 13, Margin = new Thickness(12, 1, 0, 0) };
            loupePanel.Children.Add(loupeCanvas);

            var loupeCircle = new Ellipse { Width = 13, Height = 13, StrokeThickness = 2 };
            BindResource(loupeCircle, Shape.StrokeProperty, "ContactLoupeDrawingColor");
            Canvas.SetLeft(loupeCircle, 0);
            Canvas.SetTop(loupeCircle, 8);
            loupeCanvas.Children.Add(loupeCircle);

            var loupeHandle = new Line { StartPoint = new Point(13, 20), EndPoint = new Point(16, 23), StrokeThickness = 1 };
            BindResource(loupeHandle, Shape.StrokeProperty, "ContactLoupeDrawingColor");
            loupeCanvas.Children.Add(loupeHandle);

            contactsSearchTextBox = Named(nameScope, new TextBox
            {
                FontFamily = new FontFamily("Montserrat"),
                FontSize = 13,
                FontWeight = FontWeight.SemiBold,
                Watermark = LocalizedStrings.MainWindow_ContactsSearchWatermark,
                ContextMenu = null,
                ContextFlyout = null,
                MaxLength = 32,
                Width = 250
            }, "contactsSearchTextBox");
            Grid.SetColumn(contactsSearchTextBox, 1);
            contactsSearchTextBox.Classes.Add("SearchTextBox");
            searchGrid.Children.Add(contactsSearchTextBox);

            clearSearchButton = Named(nameScope, new Button
            {
                Width = 24,
                Height = 24,
                Margin = new Thickness(-24, 0, 4, 0),
                Background = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            }, "clearSearchButton");
            clearSearchButton.Classes.Add("DialogResultButton");
            Grid.SetColumn(clearSearchButton, 2);
            clearSearchButton.Content = new Canvas
            {
                Width = 24,
                Height = 24,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Children =
                {
                    new Path
                    {
                        Fill = new SolidColorBrush(Color.Parse("#98ACC9")),
                        Width = 12,
                        Margin = new Thickness(2, 6, 0, 0),
                        Height = 12,
                        Data = Geometry.Parse("M0.853553 0.146447C0.658291 -0.0488155 0.341709 -0.0488155 0.146447 0.146447C-0.0488155 0.341709 -0.0488155 0.658291 0.146447 0.853553L5.29289 6L0.146447 11.1464C-0.0488155 11.3417 -0.0488155 11.6583 0.146447 11.8536C0.341709 12.0488 0.658291 12.0488 0.853553 11.8536L6 6.70711L11.1464 11.8536C11.3417 12.0488 11.6583 12.0488 11.8536 11.8536C12.0488 11.6583 12.0488 11.3417 11.8536 11.1464L6.70711 6L11.8536 0.853553C12.0488 0.658291 12.0488 0.341709 11.8536 0.146447C11.6583 -0.0488155 11.3417 -0.0488155 11.1464 0.146447L6 5.29289L0.853553 0.146447Z")
                    },
                    new Path
                    {
                        Fill = Brushes.Transparent,
                        Data = Geometry.Parse("M-3 -3H17V17H-3V10Z")
                    }
                }
            };
            searchGrid.Children.Add(clearSearchButton);

            var contactActionsPanel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6, Margin = new Thickness(-8, 0, 0, 0) };
            contactsHeaderPanel.Children.Add(contactActionsPanel);

            loadTasksFromMasterButton = Named(nameScope, new Button
            {
                Width = 24,
                Height = 24,
                Margin = new Thickness(-4, 0, 0, 0),
                Background = Brushes.Transparent
            }, "loadTasksFromMasterButton");
            loadTasksFromMasterButton.Classes.Add("Icon");
            ToolTip.SetTip(loadTasksFromMasterButton, LocalizedStrings.MainWindow_LoadTasksFromMasterButton_Tooltip);
            ToolTip.SetPlacement(loadTasksFromMasterButton, PlacementMode.LeftEdgeAlignedBottom);
            loadTasksFromMasterButton.Content = CreateIconViewbox(24, CreateIconPath("ContactCross",
                "M9 8L9.59986 8.79981C10.2684 8.2976 11.0995 8 12 8C14.2091 8 16 9.79086 16 12H14L15.4801 13.9735L16.7498 15.6664L17 16L20 12L18 12C18 8.68629 15.3137 6 12 6C10.6492 6 9.40262 6.4464 8.39979 7.19972L9 8ZM15.6002 16.8003C14.5974 17.5536 13.3508 18 12 18C8.68629 18 6 15.3137 6 12H4L7 8L7.25018 8.33357L8.51991 10.0265L10 12H8C8 14.2091 9.79086 16 12 16C12.9005 16 13.7316 15.7024 14.4001 15.2002L15 16L15.6002 16.8003Z"));
            contactActionsPanel.Children.Add(loadTasksFromMasterButton);

            addNewContactButton = Named(nameScope, new Button
            {
                Width = 24,
                Height = 24,
                Margin = new Thickness(-4, 0, 0, 0)
            }, "addNewContactButton");
            addNewContactButton.Classes.Add("Icon");
            ToolTip.SetTip(addNewContactButton, LocalizedStrings.MainWindow_AddNewContactButton_Tooltip);
            ToolTip.SetPlacement(addNewContactButton, PlacementMode.LeftEdgeAlignedBottom);

            AddProject = Named(nameScope, new MenuItem { Header = LocalizedStrings.MainWindow_AddNewContactMenuFlyout_Project }, "AddProject");
            AddLocalProjectMenuItem = Named(nameScope, new MenuItem { Header = LocalizedStrings.MainWindow_AddNewContactMenuFlyout_LocalProject }, "AddLocalProjectMenuItem");
            AddProject.Items.Add(AddLocalProjectMenuItem);
            AddEvvivioMasterProjectMenuItem = Named(nameScope, new MenuItem { Header = LocalizedStrings.MainWindow_AddNewContactMenuFlyout_EvvivioMasterProject }, "AddEvvivioMasterProjectMenuItem");
            AddProject.Items.Add(AddEvvivioMasterProjectMenuItem);
            AddEvvivioMasterConnectionMenuItem = Named(nameScope, new MenuItem { Header = LocalizedStrings.MainWindow_AddNewContactMenuFlyout_EvvivioMasterConnection }, "AddEvvivioMasterConnectionMenuItem");

            var addNewContactFlyout = new MenuFlyout
            {
                Placement = PlacementMode.BottomEdgeAlignedLeft,
                ShowMode = FlyoutShowMode.Standard
            };
            addNewContactFlyout.Items.Add(AddProject);
            addNewContactFlyout.Items.Add(AddEvvivioMasterConnectionMenuItem);
            addNewContactButton.Flyout = addNewContactFlyout;
            addNewContactButton.Content = CreateIconViewbox(24, CreateIconPath("ContactCross", "M19,13H13V19H11V13H5V11H11V5H13V11H19V13Z"));
            contactActionsPanel.Children.Add(addNewContactButton);

            // Active contact header
            ActiveContactPanel = Named(nameScope, new Border
            {
                BorderThickness = new Thickness(1, 0, 0, 1),
                IsVisible = true
            }, "ActiveContactPanel");
            BindResource(ActiveContactPanel, Border.BorderBrushProperty, "BackgroundBorders");
            BindResource(ActiveContactPanel, Border.BackgroundProperty, "BackgroundGray");
            Grid.SetColumn(ActiveContactPanel, 1);
            Grid.SetRow(ActiveContactPanel, 1);
            dataGrid.Children.Add(ActiveContactPanel);

            // Contact list
            var contactListBorder = new Border { BorderThickness = new Thickness(0, 0, 0, 1), Background = Brushes.White };
            BindResource(contactListBorder, Border.BorderBrushProperty, "BackgroundBorders");
            Grid.SetColumn(contactListBorder, 0);
            Grid.SetRow(contactListBorder, 2);
            Grid.SetRowSpan(contactListBorder, 3);
            dataGrid.Children.Add(contactListBorder);

            contactItemsControl = Named(nameScope, new ListBox
            {
                SelectionMode = SelectionMode.AlwaysSelected,
                ItemsPanel = new FuncTemplate<Panel>(BuildContactItemsPanel)
            }, "contactItemsControl");
            contactItemsControl.DataTemplates.Add(new FuncDataTemplate<LocalTaskContactViewModel>((contact, scope) => BuildLocalTaskContactItem()));
            contactItemsControl.DataTemplates.Add(new FuncDataTemplate<MasterTaskContactViewModel>((contact, scope) => BuildMasterTaskContactItem()));
            contactItemsControl.DataTemplates.Add(new FuncDataTemplate<RunnerContactViewModel>((contact, scope) => BuildRunnerContactItem()));
            contactItemsControl.DataTemplates.Add(new FuncDataTemplate<MasterConnectionContactViewModel>((contact, scope) => BuildMasterConnectionContactItem()));
            contactItemsControl.DataTemplates.Add(new FuncDataTemplate<MasterTaskImpactContactViewModel>((contact, scope) => BuildMasterTaskImpactContactItem()));
            contactItemsControl.DataTemplates.Add(new FuncDataTemplate<CustomContactViewModel>((contact, scope) => BuildCustomContactItem()));
            contactItemsControl.Styles.Add(CreateListBoxItemStyle());
            contactListBorder.Child = contactItemsControl;

            // Chats
            chatsTabControl = Named(nameScope, new TabControl { BorderThickness = new Thickness(1, -1, 0, 0) }, "chatsTabControl");
            Grid.SetColumn(chatsTabControl, 1);
            Grid.SetRow(chatsTabControl, 2);
            Grid.SetRowSpan(chatsTabControl, 2);
            BindResource(chatsTabControl, TemplatedControl.BorderBrushProperty, "BackgroundBorders");
            BindResource(chatsTabControl, TemplatedControl.BackgroundProperty, "BackgroundGray");
            chatsTabControl.Styles.Add(new Style(selector => selector.OfType<TabItem>())
            {
                Setters =
                {
                    new Setter(Layoutable.HeightProperty, 0d),
                    new Setter(Visual.IsVisibleProperty, false)
                }
            });
            dataGrid.Children.Add(chatsTabControl);

            // Commands list
            commandsPanel = Named(nameScope, new Panel
            {
                Margin = new Thickness(0, 0, 0, -1),
                IsVisible = false
            }, "commandsPanel");
            Grid.SetColumn(commandsPanel, 1);
            Grid.SetRow(commandsPanel, 3);
            dataGrid.Children.Add(commandsPanel);

            var commandsBorder = new Border { BorderThickness = new Thickness(1) };
            BindResource(commandsBorder, Border.BorderBrushProperty, "BackgroundBorders");
            BindResource(commandsBorder, Border.BackgroundProperty, "BackgroundGray");
            commandsPanel.Children.Add(commandsBorder);

            commandsListBox = Named(nameScope, new ListBox { ItemsPanel = new FuncTemplate<Panel>(BuildCommandsItemsPanel) }, "commandsListBox");
            BindResource(commandsListBox, TemplatedControl.BackgroundProperty, "MainGrayColor");
            commandsListBox.Styles.Add(CreateListBoxItemStyle());
            commandsBorder.Child = commandsListBox;

            startTaskListBoxItem = CreateCommandItem(nameScope, "startTaskListBoxItem", "StartTaskListButton",
                LocalizedStrings.MainWindow_ButtonActivities_StartCommand,
                LocalizedStrings.MainWindow_ButtonActivities_StartCommand_Description,
                out StartTaskListButton);
            commandsListBox.Items.Add(startTaskListBoxItem);

            stopTaskListBoxItem = CreateCommandItem(nameScope, "stopTaskListBoxItem", "StopTaskListButton",
                LocalizedStrings.MainWindow_ButtonActivities_StopCommand,
                LocalizedStrings.MainWindow_ButtonActivities_StopCommand_Description,
                out StopTaskListButton);
            commandsListBox.Items.Add(stopTaskListBoxItem);

            connectListBoxItem = CreateCommandItem(nameScope, "connectListBoxItem", "ConnectListButton",
                LocalizedStrings.MainWindow_ButtonActivities_ConnectCommand,
                LocalizedStrings.MainWindow_ButtonActivities_ConnectCommand_Description,
                out ConnectListButton);
            commandsListBox.Items.Add(connectListBoxItem);

            disconnectListBoxItem = CreateCommandItem(nameScope, "disconnectListBoxItem", "DisconnectListButton",
                LocalizedStrings.MainWindow_ButtonActivities_DisconnectCommand,
                LocalizedStrings.MainWindow_ButtonActivities_DisconnectCommand_Description,
                out DisconnectListButton);
            commandsListBox.Items.Add(disconnectListBoxItem);

            loadTasksListBoxItem = CreateCommandItem(nameScope, "loadTasksListBoxItem", "LoadTasksListButton",
                LocalizedStrings.MainWindow_ButtonActivities_LoadTasksCommand,
                LocalizedStrings.MainWindow_ButtonActivities_LoadTasksCommand_Description,
                out LoadTasksListButton);
            commandsListBox.Items.Add(loadTasksListBoxItem);

            startTaskImpactListBoxItem = CreateCommandItem(nameScope, "startTaskImpactListBoxItem", "StartTaskImpactListButton",
                LocalizedStrings.MainWindow_ButtonActivities_StartImpactCommand,
                LocalizedStrings.MainWindow_ButtonActivities_StartImpactCommand_Description,
                out StartTaskImpactListButton);
            commandsListBox.Items.Add(startTaskImpactListBoxItem);

            cancelTaskImpactListBoxItem = CreateCommandItem(nameScope, "cancelTaskImpactListBoxItem", "CancelTaskImpactListButton",
                LocalizedStrings.MainWindow_ButtonActivities_CancelImpactCommand,
                LocalizedStrings.MainWindow_ButtonActivities_CancelImpactCommand_Description,
                out CancelTaskImpactListButton);
            commandsListBox.Items.Add(cancelTaskImpactListBoxItem);

            // Task control panel
            TaskControlPanel = Named(nameScope, new Border { BorderThickness = new Thickness(1, 1, 0, 0) }, "TaskControlPanel");
            BindResource(TaskControlPanel, Border.BorderBrushProperty, "BackgroundBorders");
            BindResource(TaskControlPanel, Border.BackgroundProperty, "BackgroundGray");
            Grid.SetColumn(TaskControlPanel, 1);
            Grid.SetRow(TaskControlPanel, 4);
            dataGrid.Children.Add(TaskControlPanel);

            TaskControlPanelBorderHighlight = Named(nameScope, new Border { BorderThickness = new Thickness(0, 2, 0, 2) }, "TaskControlPanelBorderHighlight");
            BindResource(TaskControlPanelBorderHighlight, Border.BorderBrushProperty, "BackgroundGray");
            TaskControlPanelBorderHighlight.Classes.Set(_borderBlinkClass, false);
            TaskControlPanel.Child = TaskControlPanelBorderHighlight;

            var taskGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("164,*,64") };
            Grid.SetColumn(taskGrid, 1);
            Grid.SetRow(taskGrid, 4);
            TaskControlPanelBorderHighlight.Child = taskGrid;

            var taskButtonsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            taskGrid.Children.Add(taskButtonsPanel);

            commandsButton = Named(nameScope, new Button
            {
                Width = 132,
                Height = 32,
                Margin = new Thickness(24, 0, 24, 0),
                CornerRadius = new CornerRadius(30),
                IsVisible = true
            }, "commandsButton");
            Grid.SetColumn(commandsButton, 0);
            commandsButton.Classes.Add("DialogResultButton");
            BindResource(commandsButton, TemplatedControl.BackgroundProperty, "BackgroundCommands");

            commandsIcon = Named(nameScope, new Viewbox
            {
                VerticalAlignment = VerticalAlignment.Top,
                Height = 14,
                Width = 14,
                Margin = new Thickness(0, 3, 15, 0)
            }, "commandsIcon");

            commandsText = Named(nameScope, new TextBlock
            {
                Margin = new Thickness(-10, -2, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                FontFamily = new FontFamily("Montserrat"),
                FontWeight = FontWeight.Normal,
                Text = LocalizedStrings.MainWindow_ButtonActivities_Title,
                IsVisible = true
            }, "commandsText");
            BindResource(commandsText, TextBlock.ForegroundProperty, "CommandsButtonForeground");

            commandsButton.Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children = { commandsIcon, commandsText }
            };
            taskButtonsPanel.Children.Add(commandsButton);

            messageboxButton = Named(nameScope, new Button
            {
                Width = 128,
                Height = 32,
                Margin = new Thickness(0, 0, 24, 0),
                CornerRadius = new CornerRadius(30),
                IsVisible = false
            }, "messageboxButton");
            Grid.SetColumn(messageboxButton, 0);
            messageboxButton.Classes.Add("DialogResultButton");
            BindResource(messageboxButton, TemplatedControl.BackgroundProperty, "BackgroundCommands");

            var messageboxText = new TextBlock
            {
                Margin = new Thickness(0, -2, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                FontFamily = new FontFamily("Montserrat"),
                FontWeight = FontWeight.Normal,
                FontSize = 13,
                Text = LocalizedStrings.MainWindow_Activity_MessageBoxButton
            };
            BindResource(messageboxText, TextBlock.ForegroundProperty, "CommandsButtonForeground");
            messageboxButton.Content = messageboxText;
            taskButtonsPanel.Children.Add(messageboxButton);

            chatTextBox = Named(nameScope, new TextBox
            {
                Watermark = LocalizedStrings.MainWindow_ChatTextBoxWatermark,
                SelectionBrush = Brushes.LightBlue,
                FontSize = 14,
                MaxLength = 300,
                FontFamily = new FontFamily("Montserrat"),
                TextWrapping = TextWrapping.NoWrap,
                FontWeight = FontWeight.Normal,
                ContextMenu = null
            }, "chatTextBox");
            chatTextBox.Classes.Add("ChatTextBox");
            chatTextBox.Classes.Add("longInputTextBox");
            taskGrid.Children.Add(chatTextBox);

            sendMessageButton = Named(nameScope, new Button
            {
                Width = 40,
                Height = 40,
                IsDefault = true,
                Margin = new Thickness(0, 12, 0, 12),
                HorizontalAlignment = HorizontalAlignment.Left
            }, "sendMessageButton");
            Grid.SetColumn(sendMessageButton, 2);
            sendMessageButton.Classes.Add("Icon");
            senderButtonPresenter = Named(nameScope, new SenderAnimationButton { Width = 40, Height = 40 }, "senderButtonPresenter");
            sendMessageButton.Content = senderButtonPresenter;
            taskGrid.Children.Add(sendMessageButton);

            commandsButtonsPanel = Named(nameScope, new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Orientation = Orientation.Horizontal
            }, "commandsButtonsPanel");
            Grid.SetColumn(commandsButtonsPanel, 1);
            Grid.SetColumnSpan(commandsButtonsPanel, 2);
            taskGrid.Children.Add(commandsButtonsPanel);

            startTaskPanelButton = CreateTaskPanelButton(nameScope, "startTaskPanelButton",
                LocalizedStrings.MainWindow_StartTaskPanelButton_Tooltip, "M 13 6 L 14 6 L 24 15 L 24 16 L 14 25 L 13 25");
            commandsButtonsPanel.Children.Add(startTaskPanelButton);

            stopTaskPanelButton = CreateTaskPanelButton(nameScope, "stopTaskPanelButton",
                LocalizedStrings.MainWindow_StopTaskPanelButton_Tooltip, "M 8 8 L 24 8 L 24 24 L 8 24");
            commandsButtonsPanel.Children.Add(stopTaskPanelButton);

            NameScope.SetNameScope(this, nameScope);
            nameScope.Complete();
        }

        /// <summary>
        /// Builds one commands-list row: a 48-high transparent button showing the title and then
        /// the description side by side. The button goes back through out and the row item is
        /// returned, each under its own name.
        /// </summary>
        private ListBoxItem CreateCommandItem(INameScope nameScope, string itemName, string buttonName, string title, string description, out Button button)
        {
            var titleText = new TextBlock
            {
                Foreground = Brushes.Black,
                FontFamily = new FontFamily("Montserrat"),
                FontWeight = (FontWeight)SearchRefreshDelay,
                Margin = new Thickness(20, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Text = title
            };

            var descriptionText = new TextBlock
            {
                FontWeight = FontWeight.Normal,
                FontFamily = new FontFamily("Montserrat"),
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(6, 0, 0, 0),
                Text = description
            };
            // Only the description color follows a resource; the title stays fixed black.
            BindResource(descriptionText, TextBlock.ForegroundProperty, "CommandsDescriptionForeground");

            button = Named(nameScope, new Button
            {
                Background = Brushes.Transparent,
                Height = 48,
                IsVisible = false,
                Content = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Children = { titleText, descriptionText }
                }
            }, buttonName);
            button.Classes.Add("CommandsButton");

            // The item is hidden as well as its button, so a row appears only once both are made
            // visible.
            return Named(nameScope, new ListBoxItem { IsVisible = false, Content = button }, itemName);
        }

        /// <summary>
        /// Shared shape for title-bar buttons: 24×24, transparent, DialogResultButton class.
        /// Callers supply the margin and content.
        /// </summary>
        private static Button CreateTitleBarButton(INameScope nameScope, string name, Thickness margin)
        {
            var button = Named(nameScope, new Button
            {
                Width = 24,
                Height = 24,
                Margin = margin,
                Background = Brushes.Transparent
            }, name);
            button.Classes.Add("DialogResultButton");
            return button;
        }

        /// <summary>
        /// Task-bar buttons are 32×32 with a 16 right gap and start hidden. Their icon fill follows
        /// the ContactCross resource.
        /// </summary>
        private static Button CreateTaskPanelButton(INameScope nameScope, string name, string toolTip, string iconData)
        {
            var button = Named(nameScope, new Button
            {
                Width = 32,
                Height = 32,
                Margin = new Thickness(0, 0, 16, 0),
                IsVisible = false
            }, name);
            button.Classes.Add("Icon");
            ToolTip.SetTip(button, toolTip);
            button.Content = CreateIconViewbox(32, CreateIconPath("ContactCross", iconData));
            return button;
        }

        /// <summary>
        /// The path data string is parsed here, so malformed data fails while the window is being
        /// built.
        /// </summary>
        private static Path CreateIconPath(string fillResourceKey, string data)
        {
            var path = new Path { Data = Geometry.Parse(data) };
            BindResource(path, Shape.FillProperty, fillResourceKey);
            return path;
        }

        /// <summary>
        /// The canvas matches the viewbox size, so path coordinates are laid out in a size-by-size
        /// space; for example, 24 for the 24-unit add icon.
        /// </summary>
        private static Viewbox CreateIconViewbox(double size, Path path)
        {
            return new Viewbox
            {
                Width = size,
                Height = size,
                Margin = new Thickness(0),
                Child = new Canvas
                {
                    Width = size,
                    Height = size,
                    Children = { path }
                }
            };
        }

        /// <summary>
        /// A new Style is made on each call because each ListBox adds its own instance.
        /// </summary>
        private static Style CreateListBoxItemStyle()
        {
            return new Style(selector => selector.OfType<ListBoxItem>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
                    new Setter(Layoutable.MarginProperty, new Thickness(0))
                }
            };
        }

        /// <summary>
        /// Sets the element's Name and registers it in the scope, so names must be unique there.
        /// Returns the element so it can be assigned inline.
        /// </summary>
        private static T Named<T>(INameScope nameScope, T element, string name) where T : StyledElement
        {
            element.Name = name;
            nameScope.Register(name, element);
            return element;
        }

        private static void BindResource(AvaloniaObject target, AvaloniaProperty property, string resourceKey)
        {
            // A dynamic binding, so the property updates when the resource under that key changes.
            target.Bind(property, new DynamicResourceExtension(resourceKey));
        }

        private static Bitmap LoadBitmap(string uri)
        {
            // Opens the packaged asset by its avares URI and decodes it; this fails if no asset
            // has that path.
            return new Bitmap(AssetLoader.Open(new Uri(uri)));
        }
    }
}
