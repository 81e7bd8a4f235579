/*
 * Contract for managing contacts. It covers creating, editing, removing and loading task,
 * connection, custom, runner and task impact contacts, and rolling back a contact's project. It
 * also covers loading checks, validity checks and a limit check on the contact count. The creation
 * methods receive the current contact list together with the new contact's data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Custom;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Runner;
using Runner.Core.Contacts.Tasks;

namespace Runner.Core.Services
{
    public interface IContactService
    {
        string GetRollbackVersion(IContact contact);
        Task RollbackProjectAsync(IContact contact);
        bool HasRollback(IContact contact);
        /// <summary>
        /// projectName is optional and defaults to null.
        /// </summary>
        Task<MasterTaskContact> AddNewMasterTaskContactAsync(MasterTaskInfo masterTaskInfo, List<IContact> allContacts, string projectName = null);
        /// <summary>
        /// The new project arrives as raw bytes, and actualVersion defaults to null when not given.
        /// </summary>
        Task<ITaskContact> UpdateTaskContactProjectAndVersionAsync(ITaskContact taskContactToUpdate, byte[] project, string actualVersion = null);
        Task<MasterConnectionContact> AddNewMasterConnectionContactAsync(
            MasterConnectionContact masterConnectionContact, List<IContact> allContacts);
        Task<LocalTaskContact> AddNewLocalTaskContactAsync(string projectFileName, List<IContact> allContacts);
        Task<RunnerContact> GetRunnerContact();
        /// <summary>
        /// The edit methods receive the display name from before the edit together with the edited
        /// contact.
        /// </summary>
        Task<LocalTaskContact> EditLocalTaskContactAsync(LocalTaskContact contactToEdit, string oldDisplayName);
        Task<MasterConnectionContact> EditMasterConnectionContactAsync(MasterConnectionContact contactToEdit, string oldDisplayName);
        Task<MasterTaskContact> EditMasterTaskContactAsync(MasterTaskContact contactToEdit, string oldDisplayName);
        Task<List<IContact>> LoadRecentContactsAsync();

        Task RemoveContactAsync(IContact contact);

        Task UpdateLastMessageDateTimeAsync(IContact contact);

        /// <summary>
        /// The loading checks take a settings file name and return a bool wrapped in a Task.
        /// </summary>
        Task<bool> CheckLocalTaskContactLoadingAsync(string contactSettingsFileName);
        Task<bool> CheckMasterTaskContactLoadingAsync(string masterTaskSettingsFilename);
        bool VerifyContact(IContact contact);
        bool CheckContactsLimit(int contactsCount);
        Task<List<CustomContact>> LoadAllCustomContactsAsync();
        Task<List<CustomContactInitData>> GetCustomContactsDataAsync();
        Task TryCreateCustomContactsFolder();
        Task<MasterTaskImpactContact> AddNewMasterTaskImpactContactAsync(MasterTaskImpactInfo masterTaskImpactInfo, List<IContact> allContacts);
        Task UpdateMasterTaskImpactContactAsync(MasterTaskImpactContact contact);
        /// <summary>
        /// Takes the existing contacts as an IEnumerable, unlike the creation methods, which take a
        /// List.
        /// </summary>
        Task<List<MasterTaskImpactContact>> LoadRecentMasterTaskImpactContactsAsync(IEnumerable<IContact> existingContacts);
    }
}
