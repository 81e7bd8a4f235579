/*
 * Routes messages and content to the registered receivers, each of which is a chat or history
 * endpoint for a contact with a contact type. Callers pick receivers by contact GUID, contact type
 * or destination, and writes go to one receiver at a time in list order. A plain flag is set while
 * receivers for a type are being swapped, and most methods poll it every 10 ms before using the
 * list. A static AutoResetEvent, shared by all instances, lets only one of the chat-and-history or
 * all-receiver sends run at a time.
 */
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using Runner.Core.Services;
using Runner.Logging;

namespace Runner.Core.Models.Messages.MessagesManagement
{
    public class MessagesSender : IMessagesSender
    {
        /// <summary>
        /// Starts signaled, so the first sender passes at once; each waiter resets it on passing
        /// and releases it in a finally block.
        /// </summary>
        private static AutoResetEvent _autoResetEvent = new AutoResetEvent(true);
        private const int ReceiversChangingDelay = 10; // молсек
        /// <summary>
        /// The contact-type send waits at most this long for the event and then continues either
        /// way.
        /// </summary>
        private const int SendChatMessagesTimeout = 500; // молсек

        private bool _receiversChanging = false;

        private readonly IHyperlinkService? _hyperlinkService;

        public MessagesSender()
        {
            AllReceivers = new List<IMessageReceiver>();
            // The list constructor skips this lookup, so senders built that way never scan
            // hyperlinks.
            _hyperlinkService = Splat.Locator.Current.GetService<IHyperlinkService>();
        }

        public MessagesSender(List<IMessageReceiver> allReceivers)
        {
            AllReceivers = allReceivers;
        }

        public List<IMessageReceiver> AllReceivers { get; private set; }

        public async Task AddNewRecievers(List<IMessageReceiver> newReceivers)
        {
            while (_receiversChanging)
                await Task.Delay(ReceiversChangingDelay);
            
            // The DynamicData Add extension for IList appends each new receiver in turn.
            AllReceivers.Add(newReceivers);
        }

        public async Task RemoveReceivers(List<IMessageReceiver> receiversToRemove)
        {
            while (_receiversChanging)
                await Task.Delay(ReceiversChangingDelay);
            
            // Removing a receiver that is not in the list does nothing, and each call removes only
            // the first matching entry.
            foreach (var receiver in receiversToRemove)
            {
                try
                {
                    AllReceivers.Remove(receiver);
                }
                catch {}
            }
        }
        
        public async Task SendNewLogsContent(IContent logContent, bool updateLastMessageDateTime)
        {
            while (_receiversChanging)
                await Task.Delay(ReceiversChangingDelay);
            
            for (int i = 0; i < AllReceivers.Count; i++)
            {
                // Only receivers for task contacts get log content, whether they are chat or
                // history receivers.
                if (AllReceivers[i].ContactType is MessageReceiverContactType.Task)
                    await AllReceivers[i].AddRobotLogContent(logContent, updateLastMessageDateTime);
            }
        }

        public async Task SendNewHiddenContent(IContent newContent, bool updateLastMessageDateTime)
        {
            while (_receiversChanging)
                await Task.Delay(ReceiversChangingDelay);
            
            for (int i = 0; i < AllReceivers.Count; i++)
            {
                // Hidden content likewise goes only to task receivers, so each such receiver, chat
                // or history, is asked to extend its last message.
                if (AllReceivers[i].ContactType is MessageReceiverContactType.Task)
                    await AllReceivers[i].AddHiddenContentToLastMessageAsync(newContent, updateLastMessageDateTime);
            }
        }

        public void SetNewReceiversForContactType(List<IMessageReceiver> newReceivers, MessageReceiverContactType contactType)
        {
            _receiversChanging = true;
            // Pairs existing and new receivers by position. With two task receivers present, the
            // first is replaced by newReceivers[0] and the second by newReceivers[1], and each
            // keeps its list slot. newReceivers needs at least as many items as were matched, and
            // extra items are not added. When nothing matches, all the new receivers are appended.
            var receiversForChange = AllReceivers.Where((x => x.ContactType == contactType)).ToList();
            if (receiversForChange.Count == 0)
                AllReceivers.AddRange(newReceivers);
            else
            {
                for (int i = 0; i < receiversForChange.Count; i++)
                    AllReceivers.Replace(receiversForChange[i], newReceivers[i]);
            }
            _receiversChanging = false;
        }
        
        public void SetReceivers(List<IMessageReceiver> newReceivers)
        {
            // The old list object is emptied before it is replaced, so anyone still holding it
            // sees an empty list.
            AllReceivers.Clear();
            AllReceivers = newReceivers;
        }
        
        public async Task SendMessageForAllReceiversAsync(IMessage message, bool updateLastMessageDateTime)
        {
            while (_receiversChanging)
                await Task.Delay(ReceiversChangingDelay);
            
            
            try
            {
                // WaitOne runs on a pool thread, so the calling thread is not blocked.
                await Task.Run(() => _autoResetEvent.WaitOne());
                // Writes go out one receiver at a time. A receiver that throws stops the rest, and
                // the event is still released.
                for (int i = 0; i < AllReceivers.Count; i++)
                    await AllReceivers[i].WriteMessageAsync(message, updateLastMessageDateTime);
            }
            finally
            {
                _autoResetEvent.Set();
            }
        }

        public async Task SendMessageForChatAndHistory(IMessage message, Guid contactGuid, bool updateLastMessageDateTime)
        {
            try
            {
                // Takes the event before the hyperlink scan, so among the event-guarded sends only
                // one message is scanned and delivered at a time.
                await Task.Run(() => _autoResetEvent.WaitOne());
                if (_hyperlinkService != null)
                    await _hyperlinkService.ScanHyperlinkAsync(message);

                while (_receiversChanging)
                    await Task.Delay(ReceiversChangingDelay);

                // First throws when the contact has no chat receiver; the catch below then logs
                // the error and the history receiver is skipped. A contact with no history
                // receiver simply gets no history write.
                var chat = AllReceivers.First(x => x.ContactGuid.Equals(contactGuid)
                                                   && x.DestinationType == MessageReceiverDestinationType.Chat);
                await chat.WriteMessageAsync(message, updateLastMessageDateTime);
                
                var history = AllReceivers.FirstOrDefault(x => x.ContactGuid.Equals(contactGuid)
                                                         && x.DestinationType == MessageReceiverDestinationType.History);
                if (history != null)
                    await history.WriteMessageAsync(message, updateLastMessageDateTime);
            }
            catch (Exception ex)
            {
                RunnerLogger.Error(ex);
            }
            finally
            {
                _autoResetEvent.Set();
            }
        }

        public async Task SendMessageForChatAndHistory(IMessage message, List<MessageReceiverContactType> contactTypes, bool updateLastMessageDateTime)
        {
            var receivers = new List<Tuple<Guid, MessageReceiverDestinationType>>();
            while (_receiversChanging)
                await Task.Delay(ReceiversChangingDelay);
            
            try
            {
                // Blocks the calling thread for up to 500 ms, then continues whether or not the
                // event was signaled.
                _autoResetEvent.WaitOne(SendChatMessagesTimeout);                
                if (_hyperlinkService != null)
                    await _hyperlinkService.ScanHyperlinkAsync(message);

                for (int i = 0; i < AllReceivers.Count; i++)
                {
                    for (int j = 0; j < contactTypes.Count; j++)
                    {
                        if (AllReceivers[i].ContactType.Equals(contactTypes[j]))
                        {
                            // Tuples compare by value, so each pair of contact GUID and
                            // destination is written once, even when several receivers or repeated
                            // contact types match it.
                            var receiver = new Tuple<Guid, MessageReceiverDestinationType>(AllReceivers[i].ContactGuid,
                                AllReceivers[i].DestinationType);

                            if (!receivers.Contains(receiver))
                            {
                                receivers.Add(new Tuple<Guid, MessageReceiverDestinationType>(AllReceivers[i].ContactGuid,
                                    AllReceivers[i].DestinationType));
                                await AllReceivers[i].WriteMessageAsync(message, updateLastMessageDateTime);
                            }
                        }
                    }
                }
            }
            finally
            {
                _autoResetEvent.Set();
            }
        }
        
        
        /// <summary>
        /// Writes to one destination kind only, at most once per contact GUID, without taking the
        /// event or scanning hyperlinks.
        /// </summary>
        public async Task SendMessageForOneReceiverTypeOnly(IMessage message, List<MessageReceiverContactType> contactTypes, MessageReceiverDestinationType destinationType, bool updateLastMessageDateTime)
        {
            List<Guid> receiverGuids = new();
            
            while (_receiversChanging)
                await Task.Delay(ReceiversChangingDelay);
            
            for (int i = 0; i < AllReceivers.Count; i++)
            {
                for (int j = 0; j < contactTypes.Count; j++)
                {
                    if (AllReceivers[i].ContactType.Equals(contactTypes[j]))
                    {
                        if (AllReceivers[i].DestinationType.Equals(destinationType)
                            && !receiverGuids.Contains(AllReceivers[i].ContactGuid))
                        {
                            receiverGuids.Add(AllReceivers[i].ContactGuid);
                            await AllReceivers[i].WriteMessageAsync(message, updateLastMessageDateTime);
                        }
                    }
                }
            }
        }
        
        public async Task SendMessageCollectionToChat(List<IMessage> messages, List<MessageReceiverContactType> contactTypes, bool sendToEnd)
        {
            List<Guid> receiverGuids = new();
            while (_receiversChanging)
                await Task.Delay(ReceiversChangingDelay);
            
            for (int i = 0; i < AllReceivers.Count; i++)
            {
                // Only chat receivers take collections; every matching chat receiver gets the same
                // list object, deduplicated by contact GUID.
                if (AllReceivers[i] is ChatMessageReceiver)
                {
                    for (int j = 0; j < contactTypes.Count; j++)
                    {
                        if (AllReceivers[i].ContactType.Equals(contactTypes[j]) 
                            && !receiverGuids.Contains(AllReceivers[i].ContactGuid))
                        {
                            receiverGuids.Add(AllReceivers[i].ContactGuid);
                            await ((ChatMessageReceiver)AllReceivers[i]).InsertMessages(messages, sendToEnd);
                        }
                    }
                }
            }
        }
    }
}
