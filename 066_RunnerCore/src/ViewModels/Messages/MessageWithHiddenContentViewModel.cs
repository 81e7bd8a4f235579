/*
 * Presents a message whose log lines sit inside an expandable container. The header shows the
 * first text or error entry, and the body shows up to ten hidden text lines followed by a pointer
 * to the full log file. The constructor builds the display, copies the container's localized
 * labels, then watches IsExpanded to swap the header label. The first expansion with a task
 * contact starts an asynchronous load of launch logs, which appends entries to the container and
 * rebuilds the display. When a chat view model is supplied, the contact's task status is mirrored
 * into ContactTaskStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Builders;
using Runner.Core.Localization;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Services;
using Runner.Core.Util;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Logging;
using Splat;

namespace Runner.Core.ViewModels.Messages;

public class MessageWithHiddenContentViewModel : MessageViewModel
{
    /// <summary>
    /// Number of text or error entries shown in the preview before the truncation marker and file
    /// name are appended.
    /// </summary>
    private static readonly int MaxHiddenContentStrings = 10;

    /// <summary>
    /// Localized header labels, read from the container after BuildVisualMessage has written them.
    /// </summary>
    private readonly string _collapseText;
    private readonly string _expandText;
    private readonly IUnreadMessageService _bindService;
    /// <summary>
    /// Found through the unread message service from the chat view model; stays null when no chat
    /// is given or nothing matches, and then logs are not loaded.
    /// </summary>
    private readonly TaskContactViewModel? _taskContact;
    /// <summary>
    /// Runs LoadLogsAsync with results delivered on the main thread scheduler.
    /// </summary>
    private readonly ReactiveCommand<Unit, Unit> LoadLogsReactiveCommand;

    [Reactive] public string ExpanderHeaderText { get; set; }

    [Reactive] public TaskStatus ContactTaskStatus { get; set; }

    [Reactive] public string TextAboveExpanderHeader { get; set; }
    [Reactive] public bool IsExpanded { get; set; }
    [Reactive] public bool IsVisibleHeader { get; set; }

    [Reactive] public List<IContent> FullLogContent { get; set; }

    /// <summary>
    /// Makes logs be requested only on the first change to expanded, not on every expansion.
    /// </summary>
    private bool _expandedFirstTime = false;

    public MessageWithHiddenContentViewModel(
        IMessage model,
        bool isExpanded,
        ChatViewModel chatViewModel)
        : base(model)
    {
        TextAboveExpanderHeader = string.Empty;

        Message = model ?? throw new ArgumentNullException(nameof(model));

        // Must come before the labels are read below, because it writes the localized collapse and
        // expand texts into the container.
        BuildVisualMessage(refreshLink: true, isExpanded: isExpanded);

        // First throws if the message has no expandable container.
        if (((Message as MessageWithHiddenContent)!).AllContent.First(x => x is ExpandableContentContainer) is ExpandableContentContainer expandableContent)
        {
            _collapseText = expandableContent.CollapseLinkMessage;
            _expandText = expandableContent.ExpandLinkMessage;
        }

        LoadLogsReactiveCommand = ReactiveCommand.CreateFromTask(LoadLogsAsync, outputScheduler: RxApp.MainThreadScheduler);
        // WhenAnyValue emits the current value at once and then each change; true selects the
        // collapse label, false the expand label.
        this.WhenAnyValue(x => x.IsExpanded).Subscribe(x =>
        {
            ExpanderHeaderText = x ? _collapseText : _expandText;

            if (x && !_expandedFirstTime)
            {
                _expandedFirstTime = true;

                // The first-expansion flag is already consumed even when there is no contact to
                // load logs for.
                if (_taskContact != null && _taskContact.Contact != null)
                    LoadLogsReactiveCommand.Execute().Subscribe();
            }
        });            

        _bindService = Locator.Current.GetService<IUnreadMessageService>()!;

        if (chatViewModel != null)
        {
            // If the service is absent, the null-conditional leaves the task contact null.
            _taskContact = _bindService?.GetViewModel<TaskContactViewModel>(chatViewModel);

            if (_taskContact is null)
            {
                return;
            }

            // Null statuses are dropped, so ContactTaskStatus keeps its last non-null value.
            _taskContact
                .WhenAnyValue(x => x.TaskStatus)
                .WhereNotNull()
                .Subscribe(status =>
                {
                    ContactTaskStatus = status;
                });
        }
    }

    /// <summary>
    /// Rebuilds header and body from the model; refreshLink resets the header label to the expand
    /// text, and isExpanded is applied last so the IsExpanded subscription sees the rebuilt state.
    /// </summary>
    public void BuildVisualMessage(
        bool refreshLink,
        bool isExpanded)
    {
        var message = Message as MessageWithHiddenContent;

        if (message!.AllContent == null)
        {
            IsVisibleHeader = false;
        }
        else if (message.FirstTextContent != null && !string.IsNullOrWhiteSpace(message.FirstTextContent.TextMessage) ||
                 message.AllContent[0] is ErrorTextContent)
        {
            // An error entry at the head of the content takes precedence over the first text
            // content, and its raw Data becomes the header text.
            if (message.AllContent[0] is ErrorTextContent)
            {
                TextAboveExpanderHeader = message.AllContent[0].Data;
            }
            else
            {
                var firstTextContent = message.FirstTextContent;
                TextAboveExpanderHeader = firstTextContent!.TextMessage;
            }

            IsVisibleHeader = true;
        }
        else
        {
            IsVisibleHeader = false;
        }

        // The labels are reassigned from the resources on every rebuild.
        var expandableContent = message.AllContent.First(x => x is ExpandableContentContainer) as ExpandableContentContainer;

        expandableContent!.CollapseLinkMessage = Resources.ChatMessageBuilder_Collapse;
        expandableContent.ExpandLinkMessage = Resources.ChatMessageBuilder_Expand;

        if (refreshLink)
        {
            ExpanderHeaderText = expandableContent.ExpandLinkMessage;
        }
        DisassembleHiddenContent();

        IsExpanded = isExpanded;
    }

    /// <summary>
    /// Walks hidden content in order, skipping entries that are neither text nor error text without
    /// counting them. For example, twelve text entries give ten lines, then the marker, the
    /// full-log hint and a file name built from the launch id and the message date, after which the
    /// loop stops.
    /// </summary>
    public void DisassembleHiddenContent()
    {
        var expandableContent = ((Message as MessageWithHiddenContent) ?? throw new NotSupportedException()).AllContent.First(x => x is ExpandableContentContainer) as ExpandableContentContainer;

        // Assigns the container's own list, so entries added later by log loading are in it too.
        FullLogContent = expandableContent!.HiddenContent;

        int stringCount = 0;
        var sb = new StringBuilder();
        foreach (var content in expandableContent.HiddenContent)
        {
            if (content is TextContent || content is ErrorTextContent)
            {
                if (stringCount < MaxHiddenContentStrings)
                {
                    if (content is TextContent)
                    {
                        sb.AppendLine((content as TextContent)!.TextMessage);
                    }
                    else
                    {
                        sb.AppendLine((content as ErrorTextContent)!.ErrorTextMessage);
                    }
                    stringCount++;
                }
                else
                {
                    sb.AppendLine("<...>")
                      .AppendLine(Resources.MainWindowViewModel_WatchFullLogInFile)
                      .Append($"{Message.LaunchId}_LaunchHistory_")
                      .Append(Message.DateTime.Date.ToShortDateString())
                      .Append(".txt");
                    break;
                }
            }
        }

        TextMessage = sb.ToString();
    }

    /// <summary>
    /// Appends launch logs loaded for this launch id, message date and task contact to the
    /// container.
    /// </summary>
    private async Task LoadLogsAsync()
    {
        var service = Locator.Current.GetRequiredService<IHistoryService>();
        var container = ((Message as MessageWithHiddenContent)!).AllContent.Find(x => x is ExpandableContentContainer) as ExpandableContentContainer;

        try
        {
            var launchLogs = await service.LoadRobotLaunchLogsAsync(Message.LaunchId, Message.DateTime, _taskContact!.Contact);

            foreach (var content in launchLogs)
            {
                container!.HiddenContent.Add(content);
            }
        }
        catch
        {
            // A failure adds one error notice only if no entries exist yet, so entries already
            // present are kept.
            if (container!.HiddenContent.Count == 0)
            {
                container!.HiddenContent.Add(new TextContent(ChatMessageBuilder.RobotLogLoadingError(), true));
            }

            RunnerLogger.Error($"Error loading logs for launch with id: {Message.LaunchId}");
        }
        finally
        {
            // refresh
            BuildVisualMessage(refreshLink: false, isExpanded: true);
        }
    }
}
