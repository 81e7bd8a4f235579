using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services;
using Runner.Core.Statuses;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Logging;
using Splat;
using TaskQueueItemStatus = VALVINOR.Master.Enum.TaskQueueItemStatus;

namespace Runner.Core.Managers
{
    /// <summary>
    /// Keeps the impact contacts (Master tasks) in step with their Master connections.
    /// </summary>
    public class MasterTaskImpactContactManager
    {
        private readonly ContactSearchingService _contactSearchingService;
        private readonly MessagesManager _messagesManager;
        private ReactiveCommand<Unit, Unit>? _hideImpactContactsCommand;

        public MasterTaskImpactContactManager(ContactSearchingService contactSearchingService, MessagesManager messagesManager)
        {
            _contactSearchingService = contactSearchingService;
            _messagesManager = messagesManager;
        }

        public void SetCommands(ReactiveCommand<Unit, Unit> hideImpactContactsCommand) => _hideImpactContactsCommand = hideImpactContactsCommand;

        /// <summary>
        /// An impact contact counts as connected while its Master connection is connected; a connected
        /// one takes its status from the Master's queue item of its last start.
        /// </summary>
        public async Task UpdateMasterTaskImpactContacts()
        {
            var connections = _contactSearchingService.GetAllContacts<MasterConnectionContactViewModel>();
            var impacts = _contactSearchingService.GetAllContacts<MasterTaskImpactContactViewModel>();
            foreach (var impact in impacts)
            {
                var connection = connections.FirstOrDefault(x => x.ContactGuid == impact.Contact.MasterConnectionGuid);
                impact.IsConnected = connection?.ConnectionStatus is ConnectionStatus.Connected or ConnectionStatus.Established or ConnectionStatus.Online;
                impact.Contact.MasterIsFound = connection != null;
            }

            var started = impacts.Where(x => x.IsConnected && x.Contact.LastTaskQueueItemId != null).ToList();
            var masterApi = Locator.Current.GetService<IRunnerConnectionsService>()?.MasterConnector?.MasterApi;
            if (started.Count == 0 || masterApi == null)
                return;
            try
            {
                var items = await masterApi.GetTaskQueueItemsStatus(started.Select(x => x.Contact.LastTaskQueueItemId!.Value).ToArray());
                foreach (var impact in started)
                {
                    if (items.FirstOrDefault(x => x.Id == impact.Contact.LastTaskQueueItemId) is { } item)
                        impact.Contact.MasterTaskImpactStatus = item.TaskQueueItemStatus switch
                        {
                            TaskQueueItemStatus.New => MasterTaskImpactStatus.InQueue,
                            TaskQueueItemStatus.Processing => MasterTaskImpactStatus.Running,
                            TaskQueueItemStatus.Succeed => MasterTaskImpactStatus.Complete,
                            TaskQueueItemStatus.Failed => MasterTaskImpactStatus.Failed,
                            TaskQueueItemStatus.TimedOut => MasterTaskImpactStatus.TimedOut,
                            _ => MasterTaskImpactStatus.Canceled // Canceled, Stopped
                        };
                }
            }
            catch (Exception e)
            {
                RunnerLogger.Error(e);
            }
        }
    }
}
