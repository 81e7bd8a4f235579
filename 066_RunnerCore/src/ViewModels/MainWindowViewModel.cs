/*
 * Holds the state of the main window's view model: a DynamicData contact source with a read-only
 * view, the chat view models, a lazily created robot manager, injected services, per-command
 * argument objects and ReactiveUI output-property helpers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reactive.Linq;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Arguments;
using Runner.Core.Models;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Models.Settings;
using Runner.Core.RobotLaunch;
using Runner.Core.Util;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Custom;
using System.Reactive;
using DynamicData.Binding;
using Runner.Core.Managers;
using Runner.Core.ViewModels.Contacts;
using System.Reactive.Subjects;
using Runner.Core.ViewModels.Parameters;
using Runner.Core.Services;

namespace Runner.Core.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase, IActivatableViewModel
    {
        private const int AcceptableQuantitySystemMessage = 3;

        /// <summary>
        /// The contact list can only be changed through this mutable source, because
        /// _contactListOutput is read-only and has no add or remove methods.
        /// </summary>
        private readonly ISourceList<ContactViewModel> _contactList;
        private readonly ReadOnlyObservableCollection<ContactViewModel> _contactListOutput;

        private readonly ObservableCollection<ChatViewModel> _chatViewModels;

        /// <summary>
        /// The RobotManager is created on the first read of the RobotManager property, and later
        /// reads return that same instance.
        /// </summary>
        private readonly Lazy<RobotManager> _robotManagerLazy;

        private readonly MessagesManager _messagesManager;
        private readonly MasterTaskImpactContactManager _masterManager;
        private readonly IUnreadMessageService _unreadMessageService;
        private readonly IParameterService _parameterService;
        /// <summary>
        /// Unlike the services above, this field is not readonly, so the settings model can be
        /// replaced after construction.
        /// </summary>
        private SettingsModel _settingsModel;

        private Guid _upContactGuid;

        public RobotManager RobotManager => _robotManagerLazy.Value;

        public ChatUserMessagesCache UpDownMessageHelper;
        /// <summary>
        /// Last-in, first-out: the most recently pushed contact Guid is popped first. Only the
        /// field reference is readonly, so any caller can still push or pop.
        /// </summary>
        public readonly Stack<Guid> HistoryContacts;
        private CustomContactEnvironmentData _environmentData;
        
        private string _searchContactText;
        private ContactViewModel _selectedContact;
        private string _messageText;
        private bool _updateChatResult;
        private bool _needShowChoseChat;
        private bool _isBusy;
        private bool _isStatusClosed;
        private bool _isPlannerConnected;
        private StartTaskArgs _startTaskCommand;
        private StopTaskArgs _stopTaskArgs;
        private ConnectArgs _connectArgs;
        private DisconnectArgs _disconnectArgs;
        private LoadTasksArgs _loadTasksArgs;
        private LoadTasksArgs _checkTaskImpactConfigArgs;
        private StartTaskImpactArgs _startTaskImpactArgs;
        private CancelTaskImpactArgs _cancelTaskImpactArgs;
        private bool _isConnected;
        private bool _isConnecting;
        /// <summary>
        /// Each helper exposes the latest value of an observable through .Value and stays null
        /// until it is assigned.
        /// </summary>
        private ObservableAsPropertyHelper<ChatViewModel> _currentChatViewModel;
        private ObservableAsPropertyHelper<bool> _canStart;
        private ObservableAsPropertyHelper<bool> _clickLaunch;
    }
}
