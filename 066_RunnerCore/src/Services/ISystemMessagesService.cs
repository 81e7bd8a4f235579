/*
 * Declares helpers that decide when system date messages and the empty-history placeholder belong
 * in a chat, and that build those messages.
 */
using Runner.Core.Models.Messages;
using Runner.Core.ViewModels.Messages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Runner.Core.Services;

public interface ISystemMessagesService
{
	bool CheckAddingMessageWithSystemDateToChat(bool condition, ObservableCollection<MessageViewModel> chatMessages);
	bool CheckEmptyHistoryMessage(int messagesInChat, IMessage firstChatMessage);
	IMessage GetEmptyHistoryDefaultMessage();
	IMessage GetSystemMessageWithDate(DateTime date);
	/// <summary>
	/// Returns each new date message paired with an index in chatMessages.
	/// </summary>
	List<(IMessage systemDateMessage, int index)> GetNewSystemMessages(ObservableCollection<MessageViewModel> chatMessages);
}
