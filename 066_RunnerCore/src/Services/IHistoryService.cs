/*
 * Declares reading, writing, editing and removing per-contact chat history, including robot launch
 * logs looked up by launch id and message time.
 */
using Runner.Core.Contacts;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Runner.Core.Services;

public interface IHistoryService
{
	/// <summary>
	/// Settable size of a portion of messages.
	/// </summary>
	int MessagesPortion { get; set; }

	/// <summary>
	/// Synchronous, unlike GetFirstMessageDate, which is asynchronous.
	/// </summary>
	DateTime GetLastMessageDate(IContact contact);
	Task EditHistoryAsync(IContact contact);
	Task<List<IMessage>> LoadMessageHistoryAsync(IContact contact);
	Task<List<IContent>> LoadRobotLaunchLogsAsync(Guid launchId, DateTime messageDateTime, ITaskContact contact);
	/// <summary>
	/// Takes a history path rather than a contact.
	/// </summary>
	Task RemoveHistoryAsync(string pathToContactHistory);
	Task WriteMessage(IContact contact, IMessage message);
	Task WriteContent(IContact contact, IContent content);
	Task WriteRobotLogContent(IContact contact, IContent content);
	Task<DateTime> GetFirstMessageDate(IContact contact);
}
