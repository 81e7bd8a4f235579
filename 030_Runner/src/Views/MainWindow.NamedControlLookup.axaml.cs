using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Runner.Controls;
using Runner.Core.ViewModels;

namespace Runner.Views;

public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
{
    /// <summary>
    /// Loads layout first so the name scope exists; skipping the load leaves every lookup null.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
        dataGrid = this.FindNameScope()?.Find<Grid>(nameof(dataGrid));
        blackOut = this.FindNameScope()?.Find<Border>(nameof(blackOut));
        AppTitleBar = this.FindNameScope()?.Find<Grid>(nameof(AppTitleBar));
        settingsButton = this.FindNameScope()?.Find<Button>(nameof(settingsButton));
        knowledgeBaseButton = this.FindNameScope()?.Find<Button>(nameof(knowledgeBaseButton));
        hideButton = this.FindNameScope()?.Find<Button>(nameof(hideButton));
        windowStateButton = this.FindNameScope()?.Find<Button>(nameof(windowStateButton));
        closeButton = this.FindNameScope()?.Find<Button>(nameof(closeButton));
        contactsSearchTextBox = this.FindNameScope()?.Find<TextBox>(nameof(contactsSearchTextBox));
        clearSearchButton = this.FindNameScope()?.Find<Button>(nameof(clearSearchButton));
        loadTasksFromMasterButton = this.FindNameScope()?.Find<Button>(nameof(loadTasksFromMasterButton));
        addNewContactButton = this.FindNameScope()?.Find<Button>(nameof(addNewContactButton));
        AddProject = this.FindNameScope()?.Find<MenuItem>(nameof(AddProject));
        AddLocalProjectMenuItem = this.FindNameScope()?.Find<MenuItem>(nameof(AddLocalProjectMenuItem));
        AddGalmeRoProjectMenuItem = this.FindNameScope()?.Find<MenuItem>(nameof(AddGalmeRoProjectMenuItem));
        AddGalmeRoConnectionMenuItem = this.FindNameScope()?.Find<MenuItem>(nameof(AddGalmeRoConnectionMenuItem));
        ActiveContactPanel = this.FindNameScope()?.Find<Border>(nameof(ActiveContactPanel));
        contactItemsControl = this.FindNameScope()?.Find<ListBox>(nameof(contactItemsControl));
        chatsTabControl = this.FindNameScope()?.Find<TabControl>(nameof(chatsTabControl));
        commandsPanel = this.FindNameScope()?.Find<Panel>(nameof(commandsPanel));
        commandsListBox = this.FindNameScope()?.Find<ListBox>(nameof(commandsListBox));
        startTaskListBoxItem = this.FindNameScope()?.Find<ListBoxItem>(nameof(startTaskListBoxItem));
        StartTaskListButton = this.FindNameScope()?.Find<Button>(nameof(StartTaskListButton));
        stopTaskListBoxItem = this.FindNameScope()?.Find<ListBoxItem>(nameof(stopTaskListBoxItem));
        StopTaskListButton = this.FindNameScope()?.Find<Button>(nameof(StopTaskListButton));
        connectListBoxItem = this.FindNameScope()?.Find<ListBoxItem>(nameof(connectListBoxItem));
        ConnectListButton = this.FindNameScope()?.Find<Button>(nameof(ConnectListButton));
        disconnectListBoxItem = this.FindNameScope()?.Find<ListBoxItem>(nameof(disconnectListBoxItem));
        DisconnectListButton = this.FindNameScope()?.Find<Button>(nameof(DisconnectListButton));
        loadTasksListBoxItem = this.FindNameScope()?.Find<ListBoxItem>(nameof(loadTasksListBoxItem));
        LoadTasksListButton = this.FindNameScope()?.Find<Button>(nameof(LoadTasksListButton));
        startTaskImpactListBoxItem = this.FindNameScope()?.Find<ListBoxItem>(nameof(startTaskImpactListBoxItem));
        StartTaskImpactListButton = this.FindNameScope()?.Find<Button>(nameof(StartTaskImpactListButton));
        cancelTaskImpactListBoxItem = this.FindNameScope()?.Find<ListBoxItem>(nameof(cancelTaskImpactListBoxItem));
        CancelTaskImpactListButton = this.FindNameScope()?.Find<Button>(nameof(CancelTaskImpactListButton));
        TaskControlPanel = this.FindNameScope()?.Find<Border>(nameof(TaskControlPanel));
        TaskControlPanelBorderHighlight = this.FindNameScope()?.Find<Border>(nameof(TaskControlPanelBorderHighlight));
        commandsButton = this.FindNameScope()?.Find<Button>(nameof(commandsButton));
        commandsIcon = this.FindNameScope()?.Find<Viewbox>(nameof(commandsIcon));
        commandsText = this.FindNameScope()?.Find<TextBlock>(nameof(commandsText));
        messageboxButton = this.FindNameScope()?.Find<Button>(nameof(messageboxButton));
        chatTextBox = this.FindNameScope()?.Find<TextBox>(nameof(chatTextBox));
        sendMessageButton = this.FindNameScope()?.Find<Button>(nameof(sendMessageButton));
        senderButtonPresenter = this.FindNameScope()?.Find<SenderAnimationButton>(nameof(senderButtonPresenter));
        commandsButtonsPanel = this.FindNameScope()?.Find<StackPanel>(nameof(commandsButtonsPanel));
        startTaskPanelButton = this.FindNameScope()?.Find<Button>(nameof(startTaskPanelButton));
        stopTaskPanelButton = this.FindNameScope()?.Find<Button>(nameof(stopTaskPanelButton));
    }
}
