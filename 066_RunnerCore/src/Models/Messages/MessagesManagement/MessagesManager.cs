/*
 * Builds chat messages for robot launches, connections, user activities, custom contacts and task
 * impacts, and hands each one to an IMessagesSender together with the receiver types or contact
 * GUID that should get it. Most public methods follow one pattern: create a message through
 * MessagesCreator (or construct a SimpleMessage directly), choose a list of
 * MessageReceiverContactType values, and await either the chat-and-history send or the chat-only
 * send. The history methods load saved messages through a history service and prepend them to the
 * Current chat, adding a dated system message at the top when needed. Custom contacts must first
 * be passed to SubscribeToCustomContactEvents, which creates their queue; only then do their
 * events reach a queue, and StartListen/FinishListen control dequeuing by GUID. Services are
 * looked up from Splat's Locator each time they are used.
 */
using Runner.Core.Builders;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Custom;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Localization;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessageModels;
using Runner.Core.Models.Messages.MessagesManagement.MessagesQueue;
using Runner.Core.Services;
using Runner.Core.Util;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Runner;
using Runner.Logging;
using Splat;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;

namespace Runner.Core.Models.Messages.MessagesManagement
{
	public sealed class MessagesManager 
	{
		/// <summary>
		/// Pause in milliseconds that FinishListenCustomContactAsync waits before finishing a
		/// queue, so every finish call takes at least 200 ms.
		/// </summary>
		private const int CustomContactListenerDelay = 200;
		/// <summary>
		/// One queue per subscribed custom contact, matched by CustomContactGuid; added by
		/// SubscribeToCustomContactEvents and removed by UnsubscribeFromCustomContactEvents. All
		/// lookups use List.Find, so only the first queue with a given GUID is ever used.
		/// </summary>
		private List<CustomContactMessagesQueue> _customContactMessagesQueues = new List<CustomContactMessagesQueue>();

		/// <summary>
		/// The creator and sender are created here rather than passed in, so every manager instance
		/// has its own sender and its own receiver registrations.
		/// </summary>
		public MessagesManager()
		{
			MessagesCreator = new MessagesCreator();
			MessagesSender = new MessagesSender();
		}

		public MessagesCreator MessagesCreator { get; }
		public IMessagesSender MessagesSender { get; }

		/// <summary>
		/// The header is sent only when firstRobotMessage is true; it is formatted from the display
		/// name and launch time and goes to the Task receivers in both chat and history. The log
		/// text itself is sent on every call, so callers must pass true only for the first log line
		/// of a launch, or the header repeats.
		/// </summary>
		public async Task MakeAndSendRobotLogMessage(string logMessage, Guid launchId, bool firstRobotMessage, string contactDisplayName, DateTime launchDateTime)
		{
			if (firstRobotMessage)
			{
				var firstRobotLogsMessage = MessagesCreator.CreateRobotLogsMessage(string.Format(Resources.ChatMessageBuilder_LaunchLogs, contactDisplayName, launchDateTime), launchId);
				var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Task };
				await MessagesSender.SendMessageForChatAndHistory(firstRobotLogsMessage, receivers, true);
			}

			await MessagesSender.SendNewLogsContent(new TextContent(logMessage, true), true);
		}

		/// <summary>
		/// Status notices like this one go only to the chat destination of the Current receiver,
		/// unlike the SendMessageForChatAndHistory calls used elsewhere.
		/// </summary>
		public async Task MakeAndSendRobotIsFreeMessage()
		{
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.Runner, ChatMessageBuilder.RobotIsFree());
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Current };
			await MessagesSender.SendMessageForOneReceiverTypeOnly(message, receivers, MessageReceiverDestinationType.Chat, false);
		}

		public async Task MakeAndSendRobotIsBusyMessage(string contactDisplayName)
		{
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.Runner, ChatMessageBuilder.RobotIsBusy(contactDisplayName));
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Current };
			await MessagesSender.SendMessageForOneReceiverTypeOnly(message, receivers, MessageReceiverDestinationType.Chat, false);
		}

		public async Task MakeAndSendRunnerAlreadyConnectedMessage(string contactDisplayName)
		{
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.Runner, ChatMessageBuilder.RunnerIsAlreadyUsingConnection(contactDisplayName));
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Current };
			await MessagesSender.SendMessageForOneReceiverTypeOnly(message, receivers, MessageReceiverDestinationType.Chat, false);
		}

		/// <summary>
		/// Same chat-only path as the busy and free notices, but addressed to the Task receiver
		/// instead of Current.
		/// </summary>
		public async Task MakeAndSendRobotWasNotStartedMessage(string contactDisplayName)
		{
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.Runner, ChatMessageBuilder.RobotWasNotStarted(contactDisplayName));
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Task };
			await MessagesSender.SendMessageForOneReceiverTypeOnly(message, receivers, MessageReceiverDestinationType.Chat, false);
		}

		/// <summary>
		/// The four flags are handed straight to ChatMessageBuilder.LicenseMessage, which picks the
		/// text; the result goes to the RobotStartSource receiver in chat and history.
		/// </summary>
		public async Task MakeAndSendLicenseMessage(string contactDisplayName, bool demo = false, bool local = false, bool master = false, bool masterError = false)
		{
			string text = ChatMessageBuilder.LicenseMessage(demo, local, master, masterError);
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.Runner, text);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.RobotStartSource };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		/// <summary>
		/// Both the builder text and the raw error are written to the error log before the message,
		/// which carries both texts, is sent to RobotStartSource.
		/// </summary>
		public async Task MakeAndSendStartRobotExceptionMessage(string contactDisplayName, string errorMessage)
		{
			var text = ChatMessageBuilder.CanNotStartRobot(contactDisplayName);
			RunnerLogger.Error(text);
			RunnerLogger.Error(errorMessage);

			var message = MessagesCreator.CreateSimpleExceptionMessage(text, errorMessage);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.RobotStartSource };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		/// <summary>
		/// The stack trace decides the message shape: null, empty or whitespace-only (for example "
		/// ") gives a simple exception message, while any other text gives a robot exception
		/// message that includes the trace. Both shapes go to RobotStartSource and Task.
		/// </summary>
		public async Task MakeAndSendRobotExecutionExceptionMessage(string runnerMessage, string exMessage, string? stackTrace, Guid launchId)
		{
			IMessage message;
			if (string.IsNullOrWhiteSpace(stackTrace))
			{
				message = MessagesCreator.CreateSimpleExceptionMessage(runnerMessage, exMessage, launchId);
			}
			else
			{
				message = MessagesCreator.CreateRobotExceptionMessage(runnerMessage, exMessage, stackTrace, launchId);
			}
			
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.RobotStartSource, MessageReceiverContactType.Task };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		/// <summary>
		/// Shared body for the start, finish and stop notices; the event type selects the text
		/// inside CreateRobotEventMessage. The first text content is logged, then the message goes
		/// to the start source, the stop source and the task.
		/// </summary>
		private async Task MakeAndSendMessageOnRobotEvent(string contactDisplayName, Guid robotLaunchGuid, RobotEventMessageType eventMessageType)
		{
			var message = MessagesCreator.CreateRobotEventMessage(contactDisplayName, robotLaunchGuid, eventMessageType);
			RunnerLogger.Info(message.FirstTextContent.TextMessage);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.RobotStartSource, MessageReceiverContactType.RobotStopSource, MessageReceiverContactType.Task };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		public async Task MakeAndSendMessageOnStartRobot(string contactDisplayName, Guid robotLaunchGuid)
		{
			await MakeAndSendMessageOnRobotEvent(contactDisplayName, robotLaunchGuid, RobotEventMessageType.Start);
		}

		public async Task MakeAndSendMessageOnFinishRobot(string contactDisplayName, Guid robotLaunchGuid)
		{
			await MakeAndSendMessageOnRobotEvent(contactDisplayName, robotLaunchGuid, RobotEventMessageType.Finish);
		}

		public async Task MakeAndSendMessageOnStopRobot(string contactDisplayName, Guid robotLaunchGuid)
		{
			await MakeAndSendMessageOnRobotEvent(contactDisplayName, robotLaunchGuid, RobotEventMessageType.Stop);
		}

		/// <summary>
		/// Plain connection status texts go through MakeAndSendBaseConnectionMessage to
		/// ConnectionSource and Connection.
		/// </summary>
		public async Task MakeAndSendStartConnectingMessage(string connectionName)
		{
			await MakeAndSendBaseConnectionMessage(ChatMessageBuilder.StartingConnecting(connectionName));
		}

		public async Task MakeAndSendConnectedMessage(string connectionName)
		{
			await MakeAndSendBaseConnectionMessage(ChatMessageBuilder.Connected(connectionName));
		}

		public async Task MakeAndSendConnectionCanceledMessage(string connectionName)
		{
			await MakeAndSendBaseConnectionMessage(ChatMessageBuilder.ConnectingCanceled(connectionName));
		}

		/// <summary>
		/// Same receivers as the base connection path, but built as an exception message so the
		/// error text travels with the status.
		/// </summary>
		public async Task MakeAndSendConnectingFailedMessage(string connectionName, string errorMessage)
		{
			var message = MessagesCreator.CreateSimpleExceptionMessage(ChatMessageBuilder.ConnectingFailed(connectionName), errorMessage);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.ConnectionSource, MessageReceiverContactType.Connection };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		/// <summary>
		/// Uses DisconnectionSource in place of ConnectionSource, so the notice reaches whoever
		/// asked to disconnect along with the connection itself.
		/// </summary>
		public async Task MakeAndSendDisconnectedMessage(string connectionName)
		{
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.Runner, ChatMessageBuilder.Disconnected(connectionName));
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.DisconnectionSource, MessageReceiverContactType.Connection };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		/// <summary>
		/// Common path for connection status texts: a Runner message sent to ConnectionSource and
		/// Connection in chat and history.
		/// </summary>
		public async Task MakeAndSendBaseConnectionMessage(string messageText)
		{
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.Runner, messageText);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.ConnectionSource, MessageReceiverContactType.Connection };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		public async Task MakeAndSendConnectionLostMessage(string connectionName, string errorMessage)
		{
			var message = MessagesCreator.CreateSimpleExceptionMessage(ChatMessageBuilder.ConnectionLost(connectionName), errorMessage);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.ConnectionSource, MessageReceiverContactType.Connection };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		public async Task MakeAndSendConnectionRestoredMessage(string connectionName)
		{
			await MakeAndSendBaseConnectionMessage(ChatMessageBuilder.ConnectionRestored(connectionName));
		}

		public async Task MakeAndSendRestoringConnectionMessage(string connectionName)
		{
			await MakeAndSendBaseConnectionMessage(ChatMessageBuilder.RestoringConnection(connectionName));
		}

		/// <summary>
		/// Logs the message's first text, then sends it to RobotStartSource;
		/// MakeAndSendActivityRunnerTimeoutMessage and MakeAndSendActivityRunnerMessage follow the
		/// same steps with other creator calls.
		/// </summary>
		public async Task MakeAndSendActivityRunnerUserContinueMessage(string contactName, Guid robotLaunchGuid)
		{
			var message = MessagesCreator.CreateActivityRunnerUserContinueMessage(contactName, robotLaunchGuid);
			RunnerLogger.Info(message.FirstTextContent.TextMessage);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.RobotStartSource };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		public async Task MakeAndSendActivityRunnerTimeoutMessage(string contactName, Guid robotLaunchGuid)
		{
			var message = MessagesCreator.CreateActivityRunnerTimeoutMessage(contactName, robotLaunchGuid);
			RunnerLogger.Info(message.FirstTextContent.TextMessage);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.RobotStartSource };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		/// <summary>
		/// The message is marked with sender type User and an unread state of false; it goes to
		/// Current unless another receiver type is given.
		/// </summary>
		public async Task MakeAndSendUserMessage(string messageText, MessageReceiverContactType receiverType = MessageReceiverContactType.Current)
		{
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.User, messageText);
			message.UnreadData.DefaultUnreadState = false;
			var receivers = new List<MessageReceiverContactType>() { receiverType };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}
		
		/// <summary>
		/// Chat-only counterpart of MakeAndSendRunnerMessage: same message and receiver, but sent
		/// through SendMessageForOneReceiverTypeOnly with the Chat destination.
		/// </summary>
		public async Task MakeAndSendRunnerMessageToChatOnly(string messageText)
		{
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.Runner, messageText);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Current };
			await MessagesSender.SendMessageForOneReceiverTypeOnly(message, receivers, MessageReceiverDestinationType.Chat, false);
		}
		
		/// <summary>
		/// The open-window message goes to the Current chat only.
		/// </summary>
		public async Task MakeAndSendRunnerOpenWindowMessage()
		{
			var message = MessagesCreator.CreateOpenWindowMessage();
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Current };
			await MessagesSender.SendMessageForOneReceiverTypeOnly(message, receivers, MessageReceiverDestinationType.Chat, false);
		}
		
		public async Task MakeAndSendRunnerMessage(string messageText)
		{
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.Runner, messageText); 
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Current };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		/// <summary>
		/// The caller picks the sender type, so this carries images from the runner or other
		/// senders; it is sent to Current in chat and history.
		/// </summary>
		public async Task MakeAndSendRunnerImageMessage(MessageSenderType sender, string messageText, byte[] image)
		{
			var message = MessagesCreator.CreateMessageWithImage(sender, messageText, image);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Current };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		/// <summary>
		/// Null title or text become empty strings before the activity message is created.
		/// SendMessageForChat then logs the first text and sends the message to Task in chat and
		/// history.
		/// </summary>
		public async Task MakeAndSendActivityMessage(string type, string? title, string? text, bool isSelectFile, Guid robotLaunchGuid)
		{
			var message = MessagesCreator.CreateActivityMessage(type, title ?? string.Empty, text ?? string.Empty, isSelectFile, robotLaunchGuid);
			await SendMessageForChat(message);
		}

		/// <summary>
		/// Uses the single-text CreateActivityMessage overload and the same Task delivery as the
		/// other activity messages.
		/// </summary>
		public async Task MakeAndSendParametersMessage(string text, Guid robotLaunchGuid)
		{
			var message = MessagesCreator.CreateActivityMessage(text, robotLaunchGuid);
			await SendMessageForChat(message);
		}

		/// <summary>
		/// The timeout value is passed to the creator unchanged; the message-box and input-box
		/// variants differ only in the creator method they call.
		/// </summary>
		public async Task MakeAndSendActivityMessageBoxTimeoutMessage(int timeout, Guid robotLaunchGuid)
		{
			var message = MessagesCreator.CreateActivityTimeoutMessageBoxMessage(timeout, robotLaunchGuid);
			await SendMessageForChat(message);
		}

		public async Task MakeAndSendActivityInputBoxTimeoutMessage(int timeout, Guid robotLaunchGuid)
		{
			var message = MessagesCreator.CreateActivityTimeoutInputBoxMessage(timeout, robotLaunchGuid);
			await SendMessageForChat(message);
		}

		public async Task MakeAndSendActivityInputBoxPostMessage(Guid robotLaunchGuid)
		{
			var message = MessagesCreator.CreateActivityInputBoxMessage(robotLaunchGuid);
			await SendMessageForChat(message);
		}

		public async Task MakeAndSendActivityRunnerMessage(string contactName, Guid robotLaunchGuid)
		{
			var message = MessagesCreator.CreateActivityRunnerMessage(contactName, robotLaunchGuid);
			RunnerLogger.Info(message.FirstTextContent.TextMessage);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.RobotStartSource };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
        }
        
        /// <summary>
        /// Addressed by custom contact GUID instead of receiver type, with the final argument
        /// false; MakeAndSendCustomContactHelloMessageAsync has the same body.
        /// </summary>
        public async Task MakeAndSendCustomContactHelloMessage(string helloText, Guid customContactGuid, string? from = null)
		{
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.CustomContact, helloText, customContactGuid, from);
			await MessagesSender.SendMessageForChatAndHistory(message, customContactGuid, false);
		}

		/// <summary>
		/// Built directly as a Runner SimpleMessage with unread state false and sent only to the
		/// Current chat with the final argument true;
		/// MakeAndSendCustomContactCreatingErrorMessageAsync does the same.
		/// </summary>
		public async Task MakeAndSendCustomContactCreatingErrorMessage(string runnerText, string exceptionText)
		{
			var message = new SimpleMessage(MessageSenderType.Runner, runnerText, exceptionText, DateTime.Now) { UnreadData = { DefaultUnreadState = false } };
			await MessagesSender.SendMessageForOneReceiverTypeOnly(message, new List<MessageReceiverContactType> { MessageReceiverContactType.Current },
				MessageReceiverDestinationType.Chat, true);
		}

		/// <summary>
		/// Unlike MakeAndSendCustomContactExecutingErrorMessageAsync, this leaves UnreadData at the
		/// value SimpleMessage gives it.
		/// </summary>
		public async Task MakeAndSendCustomContactExecutingErrorMessage(string runnerText, string exceptionText, Guid customContactGuid)
		{
			var message = new SimpleMessage(MessageSenderType.Runner, runnerText, exceptionText, DateTime.Now);
			await MessagesSender.SendMessageForChatAndHistory(message, customContactGuid, true);
		}

		/// <summary>
		/// Uses the five-argument SimpleMessage constructor with default values for the remaining
		/// arguments; isUnread sets the unread state, which is true by default.
		/// </summary>
		public async Task MakeAndSendErrorMessage(string messageText, MessageReceiverContactType receiverType = MessageReceiverContactType.Current, bool isUnread = true)
		{
			var message = new SimpleMessage(MessageSenderType.Runner, messageText, default, default, null);
			message.UnreadData.DefaultUnreadState = isUnread;
			var receivers = new List<MessageReceiverContactType>() { receiverType };
			await MessagesSender.SendMessageForChatAndHistory(message, receivers, true);
		}

		/// <summary>
		/// Replaces the sender's receivers for one contact type with a chat receiver and a history
		/// receiver. After this call, sends addressed to that type reach this chat view model and
		/// this contact's history.
		/// </summary>
		public void SetNewReceiversForOneType(ChatViewModel chatForMessages, IContact contactForMessages, MessageReceiverContactType contactType)
		{
			var newReceivers = new List<IMessageReceiver>()
			{
				new ChatMessageReceiver(chatForMessages, contactType),
				new HistoryMessageReceiver(contactForMessages, contactType)
			};
			
			MessagesSender.SetNewReceiversForContactType(newReceivers, contactType);
		}

		/// <summary>
		/// The steps run in order: delete the history folder, clear the chat, reset loading info
		/// (index 0, empty source name), set the last message time to DateTime.MinValue, persist
		/// it, then log. Any exception stops the sequence and becomes an error message to Current;
		/// steps already done stay done. For example, a failure in UpdateLastMessageDateTimeAsync
		/// leaves the chat cleared and the history deleted.
		/// </summary>
		public async Task ClearHistoryAsync(ChatViewModel selectedChatViewModel, IContact selectedContact)
		{
			try
			{
				await _historyService.RemoveHistoryAsync(selectedContact.Paths.HistoryFolder);
				selectedChatViewModel.ClearMessages();
				selectedContact.HistoryLoadingInfo.LastItemIndex = 0;
				selectedContact.HistoryLoadingInfo.LastHistorySourceName = string.Empty;
				selectedContact.SetNewLastMessageDateTime(DateTime.MinValue);
				await _contactService.UpdateLastMessageDateTimeAsync(selectedContact);
				RunnerLogger.Info(string.Format(Resources.MessagesManager_CleanHistory_Message, selectedContact.DisplayStyle));
			}
			catch (Exception e)
			{
				await MakeAndSendErrorMessage(string.Format(Resources.MainWindow_DeleteContact_ErrorMessage, e.Message),
					MessageReceiverContactType.Current);
			}
		}

		/// <summary>
		/// The three checks are independent. An empty history with an empty chat gets the creator's
		/// first message. A non-empty batch is added ahead of the current messages (sendToEnd
		/// false). Once everything is loaded and the top message is not from the Runner, a dated
		/// system message is added.
		/// </summary>
		public async Task LoadPartialChatHistoryAsync(ContactViewModel selectedContactViewModel, ChatViewModel selectedChatViewModel)
		{
			var historyMessages = await _historyService.LoadMessageHistoryAsync(selectedContactViewModel.Contact);
			if (historyMessages.Count == 0 && selectedChatViewModel.Messages.Count == 0)
			{
				AddFirstMessageToChat(selectedContactViewModel);
			}
			if (historyMessages.Count > 0)
			{
				await SendHistoryMessagesToCurrentAsync(historyMessages, false).ConfigureAwait(false);
			}
			if (selectedContactViewModel.Contact.HistoryLoadingInfo.AllLoaded &&
			selectedChatViewModel.Messages.Count > 0 && selectedChatViewModel.Messages[0].SenderType != MessageSenderType.Runner)
			{
				await AddFirstSystemMessageWithDateAsync(selectedContactViewModel.Contact);
			}
		}

		/// <summary>
		/// When a further batch comes back empty, the dated system message is considered, but only
		/// if IsSystemFirstMessage shows it has not already been added.
		/// </summary>
		public async Task UploadPartialChatHistoryAsync(IContact selectedContact, ChatViewModel selectedChatViewModel)
		{
			var historyMessages = await _historyService.LoadMessageHistoryAsync(selectedContact);
			if (historyMessages.Count > 0)
			{
				await SendHistoryMessagesToCurrentAsync(historyMessages, false).ConfigureAwait(false);
			}
			else
			{
				var isNoneSystemMessages = !selectedContact.HistoryLoadingInfo.IsSystemFirstMessage;
				await AddFirstSystemMessageWithDateIfItNeedsAsync(isNoneSystemMessages, selectedContact, selectedChatViewModel).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// The decision is left to the system messages service, which gets the caller's condition
		/// and the chat's current messages.
		/// </summary>
		private async Task AddFirstSystemMessageWithDateIfItNeedsAsync(bool condition, IContact selectedContact, 
			ChatViewModel selectedChatViewModel)
		{
			if (_systemMessagesService.CheckAddingMessageWithSystemDateToChat(condition, selectedChatViewModel.Messages))
			{ 
				await AddFirstSystemMessageWithDateAsync(selectedContact).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Every caller in this class passes false, so history and system messages are always added
		/// in front of what the chat already shows.
		/// </summary>
		private async Task SendHistoryMessagesToCurrentAsync(List<IMessage> historyMessages, bool sendToEnd)
		{
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Current };
			await MessagesSender.SendMessageCollectionToChat(historyMessages, receivers, sendToEnd);
		}

		/// <summary>
		/// The flag is set before the date is read, so it stays true even when no date exists and
		/// nothing is added. A default DateTime from the history service means there is no first
		/// message, and the method returns without sending.
		/// </summary>
		private async Task AddFirstSystemMessageWithDateAsync(IContact selectedContact)
		{
			selectedContact.HistoryLoadingInfo.IsSystemFirstMessage = true;
			var firstMessageDate = await _historyService.GetFirstMessageDate(selectedContact);
			if (firstMessageDate.Equals(default(DateTime)))
			{
				return;
			}
			var message = _systemMessagesService.GetSystemMessageWithDate(firstMessageDate);
			var historyMessages = new List<IMessage>() { message };
			await SendHistoryMessagesToCurrentAsync(historyMessages, false).ConfigureAwait(false);
		}

		/// <summary>
		/// For a Runner contact, a system message dated now is sent before the first message, and
		/// the contact's last message time is set from the first message's DateTime. Other contacts
		/// get only the first message. Both go to the Current chat only.
		/// </summary>
		private void AddFirstMessageToChat(ContactViewModel selectedContactViewModel)
		{
			var firstHistoryMessage = MessagesCreator.CreateFirstMessage(selectedContactViewModel is RunnerContactViewModel);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Current };
			if (selectedContactViewModel is RunnerContactViewModel)
			{
				var message = _systemMessagesService.GetSystemMessageWithDate(DateTime.Now);
				MessagesSender.SendMessageForOneReceiverTypeOnly(message, receivers, MessageReceiverDestinationType.Chat, false);
				selectedContactViewModel.Contact.SetNewLastMessageDateTime(firstHistoryMessage.DateTime);
			}

			MessagesSender.SendMessageForOneReceiverTypeOnly(firstHistoryMessage, receivers, MessageReceiverDestinationType.Chat, false);
		}

		/// <summary>
		/// Does nothing when no queue was created for the GUID, for example if
		/// SubscribeToCustomContactEvents was never called for that contact.
		/// </summary>
		public void StartListenCustomContact(Guid customContactGuid)
		{
			_customContactMessagesQueues.Find(x => x.CustomContactGuid.Equals(customContactGuid))?
				.StartDequeueMessages();
		}

		/// <summary>
		/// Waits CustomContactListenerDelay (200 ms) before looking up the queue, then awaits its
		/// finish; an unknown GUID only costs the delay.
		/// </summary>
		public async Task FinishListenCustomContactAsync(Guid customContactGuid)
		{
			await Task.Delay(CustomContactListenerDelay);
			var targetQueueToFinish = _customContactMessagesQueues.Find(x => x.CustomContactGuid.Equals(customContactGuid));
			if (targetQueueToFinish != null)
			{
				await targetQueueToFinish.FinishDequeueMessages();
			}
		}

		/// <summary>
		/// Attaches both event handlers and creates the contact's queue with its display name, this
		/// manager and its GUID. Without this call, events from the contact reach no queue and are
		/// dropped.
		/// </summary>
		public void SubscribeToCustomContactEvents(CustomContact customContact)
		{
			customContact.OnCustomContactMessageSent += CustomContact_OnCustomContactMessageSent;
			customContact.OnUserMessageSent += CustomContact_OnUserMessageSent;
			
			var queue = new CustomContactMessagesQueue(customContact.DisplayStyle.DisplayName, this, customContact.Guid);
			_customContactMessagesQueues.Add(queue);
		}

		/// <summary>
		/// Detaches both handlers and removes the first matching queue from the list; dequeuing is
		/// not finished here, which FinishListenCustomContactAsync does.
		/// </summary>
		public void UnsubscribeFromCustomContactEvents(CustomContact customContact)
		{
			customContact.OnCustomContactMessageSent -= CustomContact_OnCustomContactMessageSent;
			customContact.OnUserMessageSent -= CustomContact_OnUserMessageSent;

			var queueToRemove = GetTargetQueue(customContact.Guid);
			if (queueToRemove != null)
			{
				_customContactMessagesQueues.Remove(queueToRemove);
			}
		}

		public async Task MakeAndSendCustomContactExecutingErrorMessageAsync(string runnerText, string exceptionText, Guid customContactGuid)
		{
			var message = new SimpleMessage(MessageSenderType.Runner, runnerText, exceptionText, DateTime.Now) { UnreadData = { DefaultUnreadState = false } };
			await MessagesSender.SendMessageForChatAndHistory(message, customContactGuid, true);
		}

		public async Task MakeAndSendCustomContactCreatingErrorMessageAsync(string runnerText, string exceptionText)
		{
			var message = new SimpleMessage(MessageSenderType.Runner, runnerText, exceptionText, DateTime.Now) { UnreadData = { DefaultUnreadState = false } };
			await MessagesSender.SendMessageForOneReceiverTypeOnly(
				message, new List<MessageReceiverContactType> { MessageReceiverContactType.Current },
				MessageReceiverDestinationType.Chat, true);
		}

		public async Task MakeAndSendCustomContactHelloMessageAsync(string helloText, Guid customContactGuid, string? from = null)
		{
			var message = MessagesCreator.CreateSimpleMessage(MessageSenderType.CustomContact, helloText, customContactGuid, from);
			await MessagesSender.SendMessageForChatAndHistory(message, customContactGuid, false);
		}

		/// <summary>
		/// User input from a custom contact is converted to a message and queued under the GUID
		/// carried in the data, not under the sender object.
		/// </summary>
		private void CustomContact_OnUserMessageSent(object sender, CustomContactInputData data)
		{
			SendMessageFromCustomContact(Converters.CustomContactDataConverter.ConvertInputDataToMessage(data), data.CustomContactGuid);
		}

		/// <summary>
		/// When the sender is a CustomContact and data.From is null or empty, the contact's From is
		/// written into the data object itself before conversion. Any other sender leaves From as
		/// it is.
		/// </summary>
		private void CustomContact_OnCustomContactMessageSent(object sender, CustomContactOutputData data)
		{
			var customContact = sender as CustomContact;
			if (customContact is not null && string.IsNullOrEmpty(data.From))
			{
				data.From = customContact.From;
			}
			
			SendMessageFromCustomContact(Converters.CustomContactDataConverter.ConvertOutputDataToMessage(data), data.CustomContactGuid);
		}

		/// <summary>
		/// If no queue matches the GUID, the message is dropped without any error.
		/// </summary>
		private void SendMessageFromCustomContact(IMessage messageToSend, Guid customContactGuid)
		{
			GetTargetQueue(customContactGuid)?.Enqueue(messageToSend);
		}

		private CustomContactMessagesQueue? GetTargetQueue(Guid customContactGuid)
		{
			return _customContactMessagesQueues.Find(x => x.CustomContactGuid.Equals(customContactGuid));
		}

		/// <summary>
		/// Logs the message's first text and sends it to Task in chat and history; all activity and
		/// parameter messages use this path.
		/// </summary>
		private async Task SendMessageForChat(IMessage onRobotEventMessage)
		{
			RunnerLogger.Info(onRobotEventMessage.FirstTextContent.TextMessage);
			var receivers = new List<MessageReceiverContactType>() { MessageReceiverContactType.Task };
			await MessagesSender.SendMessageForChatAndHistory(onRobotEventMessage, receivers, true);
		}

		/// <summary>
		/// The status message always goes to the impact contact's own chat and history. It also
		/// goes to the impact source unless both GUIDs are equal, so a contact that is its own
		/// source gets it once, not twice.
		/// </summary>
		public async Task MakeAndSendMessageOnTaskImpactChangedState(MasterTaskImpactContact contact)
		{
			var impactMessage = MessagesCreator.CreateStatusTaskImpactMessage(contact);
			await MessagesSender.SendMessageForChatAndHistory(impactMessage, contact.Guid, true);
			if (!contact.Guid.Equals(contact.ImpactSourceGuid))
			{
				await MessagesSender.SendMessageForChatAndHistory(impactMessage, contact.ImpactSourceGuid, true);
			}
		}

		/// <summary>
		/// Built with the two-argument SimpleMessage constructor and sent to the contact by GUID
		/// with the final argument false.
		/// </summary>
		public async Task MakeAndSendMasterTaskImpactErrorMessage(MasterTaskImpactContact contact, string messageText)
		{
			var message = new SimpleMessage(MessageSenderType.Runner, messageText);
			await MessagesSender.SendMessageForChatAndHistory(message, contact.Guid, false);
		}

		/// <summary>
		/// These three properties resolve the service from Splat's Locator on every access instead
		/// of storing it in a field.
		/// </summary>
		private ISystemMessagesService _systemMessagesService => Locator.Current.GetRequiredService<ISystemMessagesService>();
		private IContactService _contactService => Locator.Current.GetRequiredService<IContactService>();
		private IHistoryService _historyService => Locator.Current.GetRequiredService<IHistoryService>();
    }
}
