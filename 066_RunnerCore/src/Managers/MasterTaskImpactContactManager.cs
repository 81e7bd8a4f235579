using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services;
using Runner.Core.Statuses;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Impacts;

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
        /// An impact contact counts as connected while its Master connection is connected.
        /// </summary>
        public Task UpdateMasterTaskImpactContacts()
        {
            var connections = _contactSearchingService.GetAllContacts<MasterConnectionContactViewModel>();
            foreach (var impact in _contactSearchingService.GetAllContacts<MasterTaskImpactContactViewModel>())
            {
                var connection = connections.FirstOrDefault(x => x.ContactGuid == impact.Contact.MasterConnectionGuid);
                impact.IsConnected = connection?.ConnectionStatus is ConnectionStatus.Connected or ConnectionStatus.Established or ConnectionStatus.Online;
                impact.Contact.MasterIsFound = connection != null;
            }
            return Task.CompletedTask;
        }
    }
}
