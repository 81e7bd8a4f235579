/*
 * Keeps snapshots of chat and contact view models and answers lookups over them: by guid, by task
 * or connection status, by subtype, and by spotting a contact's display name inside a message.
 * UpdateAllContactsAndChatsInService must run first, because both lists start out null; only
 * FindTargetContact and GetAllContacts handle that case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Runner.Core.Contacts.Connections;
using Runner.Core.Statuses;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Connections;
using Runner.Core.ViewModels.Contacts.Tasks;

namespace Runner.Core.Services;

public class ContactSearchingService
{
    private List<ChatViewModel> _allChats;
    private List<ContactViewModel> _allContacts;

    public ContactViewModel GetContactByGuid(Guid contactGuid)
    {
        // Returns null when no contact has the guid.
        return _allContacts.Where(x => x.ContactGuid.Equals(contactGuid)).FirstOrDefault();
    }

    public void UpdateAllContactsAndChatsInService(IEnumerable<ChatViewModel> chats, IEnumerable<ContactViewModel> contacts)
    {
        // ToList copies the sequences, so later changes to the source collections are not seen
        // until the next update.
        _allChats = chats.ToList();
        _allContacts = contacts.ToList();
    }

    public string FindBusyContactDisplayName()
    {
        // Picks the first task contact in list order whose task is running or queued, or null if
        // there is none.
        var contact = _allContacts
            .Where(x => x is TaskContactViewModel)
            .Cast<TaskContactViewModel>()
            .Where(x => x.TaskStatus == TaskStatus.InProgress || x.TaskStatus == TaskStatus.InQueue)
            .FirstOrDefault();

        return contact?.DisplayName;
    }

    public string FindConnectedContactDisplayName()
    {
        // Runs the same search over connection contacts, but returns an empty string instead of
        // null.
        var contact = _allContacts
            .Where(x => x is ConnectionContactViewModel)
            .Cast<ConnectionContactViewModel>()
            .Where(x => x.ConnectionStatus == ConnectionStatus.Connected || x.ConnectionStatus == ConnectionStatus.RequestSent)
            .FirstOrDefault();

        if (contact != null)
            return contact.DisplayName;

        return string.Empty;
    }

    public ContactViewModel FindTargetContact(string message, ContactViewModel selectedContact)
    {
        var sentence = message.ToLower().Split(' ').ToList();

        var subSentences = new List<string>();

        for (var i = 0; i < sentence.Count; i++)
        {
            var str = sentence[i];
            // Adds every run of two or more consecutive words: "call bob smith" gives "call bob",
            // "call bob smith" and "bob smith".
            for (var j = i + 1; j < sentence.Count; j++)
            {
                str += $" {sentence[j]}";
                subSentences.Add(str);
            }
        }
        sentence.AddRange(subSentences);
        // After reversing, the order is "bob smith", "call bob smith", "call bob", "smith", "bob",
        // "call", so phrases are tried before single words.
        sentence.Reverse();

        foreach (var nextSentense in sentence)
        {
            // Compares each phrase, ignoring case, with the wrapped contact's display name.
            var searchingContact = _allContacts
                ?.Find(x =>
                    nextSentense.Equals(x.Contact.DisplayStyle.DisplayName, StringComparison.InvariantCultureIgnoreCase)
                );

            if (searchingContact != null)
            {
                return searchingContact;
            }
        }

        // Falls back to the caller's selected contact when no phrase matches.
        return selectedContact;
    }

    public ChatViewModel GetChatByGuid(Guid guid)
    {
        // First throws InvalidOperationException when no chat has the guid.
        return _allChats.Where(x => x.ContactGuid.Equals(guid)).First();
    }

    public MasterConnectionContact GetConnectedContact()
    {
        foreach (var contact in _allContacts)
        {
            // Checks the wrapped model's status, and only Connected counts here.
            if (contact.Contact is MasterConnectionContact masterContact && masterContact.Status == ConnectionStatus.Connected)
            {
                return masterContact;
            }
        }
        return null;
    }

    public List<T> GetAllContacts<T>() where T : ContactViewModel
    {
        if (_allContacts != null)
        {
            return _allContacts.OfType<T>().ToList();
        }
        else
        {
            return new List<T>();
        }
    }
}
