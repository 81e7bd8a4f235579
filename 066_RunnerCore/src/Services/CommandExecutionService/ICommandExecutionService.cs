/*
 * Declares the contract for a service that turns incoming chat messages into commands, tracks
 * connection to a master, and holds the managers and services commands rely on. Managers, the
 * contact searching service and activity-server event handlers are passed in through setter
 * methods rather than a constructor, so an implementation receives them after it is created.
 * Connection changes are reported through the two events, and task-impact contact data flows in
 * through UpdateTaskImpactContacts.
 */
using Runner.ActivitiesCommunication;
using Runner.Core.Arguments;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Custom;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Managers;
using Runner.Core.Models.ChatCommands;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Statuses;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;

namespace Runner.Core.Services.CommandExecutionService;
public interface ICommandExecutionService
{
	void CallConnectedToMasterEvent(string connectedMasterAddress, string connectedMasterUsername);
	void CallDisconnectedFromMasterEvent();
	/// <summary>
	/// Uses the Try pattern: the bool reports whether the message was recognized, and the out
	/// parameter carries the command.
	/// </summary>
	bool TryAnalyzeMessage(string message, MessageSenderType sender, IContact targetContact, out IChatCommand command);
	void UpdateTaskImpactContacts(List<MasterTaskImpactInfo> masterTaskImpactInfos);
	void SetManagers(MessagesManager messagesManager, RobotManager robotManager, MasterTaskImpactContactManager masterManager);
	void SetServices(ContactSearchingService contactSearchingService);
	void SetActivityServerEventHandlers(EventHandler<CommunicatorMessage> receivedMessage, EventHandler<CommunicatorMessage> answerMessage, EventHandler<bool> robotStopOrException);
	IChatActionCommand InitializeChatActionCommand(IChatCommandArgs args);
	Task<bool> CanRunCommand(IChatCommand command);
	/// <summary>
	/// The second argument is a list of contact types, not contact instances.
	/// </summary>
	void AddCommandToList(IChatCommand commandToAdd, List<Type> contacts);
	/// <summary>
	/// The reactive command takes the same list type as UpdateTaskImpactContacts.
	/// </summary>
	void CreateServiceCommands(ReactiveCommand<List<MasterTaskImpactInfo>, Unit> updateTaskImpactContactsReactiveCommand);

	event EventHandler<CustomContactEnvironmentData> MasterConnectionStateChanged;
	event EventHandler<ConnectionStatus> ConnectionStatusChanged;

	List<IChatCommand> AllCommands { get; }
	InnerServices Services { get; }
	InnerManagers Managers { get; }
	/// <summary>
	/// Settable flag that callers can read or set while master tasks are loading.
	/// </summary>
	bool MasterTasksLoading { get; set; }
}
