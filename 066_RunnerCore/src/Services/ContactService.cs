using System.ComponentModel;
using System.Reflection;
using Newtonsoft.Json;
using Robot.Core;
using Robot.Core.Impl.SerializationTypes;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Custom;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Runner;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Contacts.Visual;
using Runner.Core.Localization;
using Runner.Core.Statuses;
using Runner.Core.Util;
using Runner.Logging;
using Splat;

namespace Runner.Core.Services;

public class ContactService : IContactService
{
    private const string ProjectFolderName = "Project";
    private const string BackupFolderName = "Backup";

    /// <summary>
    /// Ceiling used by CheckContactsLimit; a caller passing the current count gets false once the
    /// count reaches it.
    /// </summary>
    private readonly int _contactsLimit = 100;

    /// <summary>
    /// Single-permit gate shared by SaveContactAsync and SaveCustomContactSettingsAsync, so only
    /// one settings file is written at any moment by this instance.
    /// </summary>
    private SemaphoreSlim semaphoreSlim;

    public ContactService()
    {
        semaphoreSlim = new SemaphoreSlim(1, 1);
    }

    /// <summary>
    /// Deletes the contact's whole folder, settings and project copies included, on a thread-pool
    /// thread. If the folder is already gone, nothing happens. A delete error is logged and
    /// rethrown, so it surfaces through the returned task.
    /// </summary>
    public async Task RemoveContactAsync(IContact contact)
    {
        if (Directory.Exists(contact.Paths!.ContactPath))
            await Task.Run(() => { RemoveContactFolder(contact); });
    }

    /// <summary>
    /// Only persists; it sets no date itself, so the caller must change the contact's values first.
    /// Custom contacts keep just their init data, while every other contact type is written in full
    /// as JSON.
    /// </summary>
    public async Task UpdateLastMessageDateTimeAsync(IContact contact)
    {
        switch (contact)
        {
            case CustomContact customContact:
                await SaveCustomContactSettingsAsync(customContact);
                break;
            default:
                await SaveContactAsync(contact);
                break;
        }
    }

    /// <summary>
    /// Strict comparison: with the limit of 100, a count of 99 returns true and 100 returns false.
    /// </summary>
    public bool CheckContactsLimit(int contactsCount) => contactsCount < _contactsLimit;

    /// <summary>
    /// Returns true only for the kinds of contact matched below that pass their checks; null and
    /// any type not matched return false.
    /// </summary>
    public bool VerifyContact(IContact contact)
    {
        if (contact == null) return false;

        switch (contact)
        {
            // The runner contact is valid only with the reserved guid, so a settings file carrying
            // any other guid is rejected and GetRunnerContact builds a fresh runner instead.
            case RunnerContact { Guid: var guid }:
                return guid.Equals(ReservedGuids.RunnerContactGuid);
            // Every task contact needs a display style and a non-blank name. Local and master task
            // contacts also need their project file on disk. Other task contact types pass after
            // the name check.
            case ITaskContact taskContact:
            {
                if (taskContact.DisplayStyle == null) return false;

                if (string.IsNullOrWhiteSpace(taskContact.DisplayStyle.DisplayName))
                    return false;

                switch (taskContact)
                {
                    case LocalTaskContact localContact:
                    {
                        if (!File.Exists(localContact.ProjectFilename))
                            return false;

                        break;
                    }

                    case MasterTaskContact masterContact:
                    {
                        if (!File.Exists(masterContact.ProjectFilename))
                            return false;

                        break;
                    }
                }

                break;
            }
            // Only master connections have field checks here; any other connection contact type
            // passes as it is.
            case IConnectionContact connectionContact:
            {
                switch (connectionContact)
                {
                    case MasterConnectionContact masterContact:
                    {
                        if (string.IsNullOrWhiteSpace(masterContact.Address))
                            return false;

                        if (string.IsNullOrWhiteSpace(masterContact.Login))
                            return false;

                        // Only null fails; an empty hash array passes this check.
                        if (masterContact.PasswordHash == null)
                            return false;

                        break;
                    }
                }

                break;
            }
            default:
                return false;
        }

        return true;
    }

    /// <summary>
    /// Serializes the whole contact before taking the gate and creates its folder if missing, then
    /// writes to Paths.ContactSettingsFilename. BuildPaths must have run on the contact first,
    /// since Paths is dereferenced without a check.
    /// </summary>
    private async Task SaveContactAsync(IContact contactToSave)
    {
        var json = JsonConvert.SerializeObject(contactToSave, Formatting.Indented);

        if (!Directory.Exists(contactToSave.Paths!.ContactPath))
            CreateContactFolder(contactToSave.Paths.ContactPath);

        // Waits here while any other save holds the permit, and the finally block below hands it
        // back even if the write throws.
        await semaphoreSlim.WaitAsync();

        try
        {
            await File.WriteAllTextAsync(contactToSave.Paths.ContactSettingsFilename, json);

            while (semaphoreSlim.CurrentCount > 0)
            {
                await Task.Delay(10);
            }
        }
        finally
        {
            semaphoreSlim.Release();
        }
    }

    /// <summary>
    /// Recursive delete; any failure is logged with the contact's display name and then rethrown to
    /// the caller.
    /// </summary>
    private static void RemoveContactFolder(IContact contact)
    {
        try
        {
            Directory.Delete(contact.Paths!.ContactPath, true);
        }
        catch (Exception e)
        {
            RunnerLogger.Error(string.Format(Resources.ContactService_RemoveContactFolder_ErrorMessage,
                contact.DisplayStyle!.DisplayName));
            RunnerLogger.Error(e.Message);
            // Rethrowing keeps the original stack trace, so RemoveContactAsync's task faults with
            // the real I/O exception.
            throw;
        }
    }

    private static void CreateContactFolder(string contactDisplayName)
    {
        try
        {
            var path = PathBuilder.BuildContactPath(contactDisplayName);
            Directory.CreateDirectory(path);
        }
        catch (Exception e)
        {
            RunnerLogger.Error(Resources.ContactService_CreateContactFolder_ErrorMessage);
            RunnerLogger.Error(e.Message);
            throw;
        }
    }

    /// <summary>
    /// Directory.Move fails if the target folder already exists or the source is missing; the error
    /// is logged and rethrown, so the edit methods stop before saving.
    /// </summary>
    private static void RenameContactDirectory(string pathFrom, string pathTo)
    {
        try
        {
            Directory.Move(pathFrom, pathTo);
        }
        catch (Exception e)
        {
            RunnerLogger.Error(Resources.ContactService_RenameContactDirectory_ErrorMessage);
            RunnerLogger.Error(e.Message);
            throw;
        }
    }

    /// <summary>
    /// The filename is used as a search pattern in that one folder only, so it returns true when at
    /// least one file matches it.
    /// </summary>
    private static bool CheckContactSettingsFilename(DirectoryInfo directoryInfo, string filename)
    {
        if (directoryInfo.GetFiles(filename).Length == 0)
            return false;

        return true;
    }

    /// <summary>
    /// Builds paths on a throwaway runner only to learn where its settings file lives. If that file
    /// loads and verifies, it is read again and returned; otherwise a new runner with the reserved
    /// guid and default icon is made.
    /// </summary>
    public async Task<RunnerContact> GetRunnerContact()
    {
        var displayName = ContactHelper.runnerName;

        var runner = new RunnerContact();

        runner.BuildPaths();
        // The file is read twice on success: once inside the check and once here for the instance
        // that is kept.
        if (await CheckRunnerContactLoadingAsync(runner.Paths!.ContactSettingsFilename))
            runner = await LoadRunnerContactAsync(runner.Paths.ContactSettingsFilename);
        else
        {
            runner = new RunnerContact
            {
                Guid = ReservedGuids.RunnerContactGuid,
                DisplayStyle = new DisplayStyle
                {
                    DisplayName = displayName,
                    IconBackground = IconHelper.GetColor().ToString(),
                    IconLetters = IconHelper.GetIconSymbols(displayName),
                    IconPath = @"Assets\runnerIcon.png"
                }
            };
        }

        // Rebuilt on whichever instance is returned, since the loaded or newly made runner is not
        // the one that had its paths built above.
        runner.BuildPaths();
        return runner;
    }

    /// <summary>
    /// False when the file is missing, when reading or parsing throws, or when the result fails
    /// VerifyContact; a file holding only null JSON also ends as false because VerifyContact
    /// rejects null.
    /// </summary>
    public async Task<bool> CheckRunnerContactLoadingAsync(string runnerSettingsFileName)
    {
        if (!File.Exists(runnerSettingsFileName))
            return false;

        RunnerContact runnerContact;

        try
        {
            runnerContact = await LoadRunnerContactAsync(runnerSettingsFileName);
        }
        catch (Exception)
        {
            return false;
        }

        return VerifyContact(runnerContact);
    }

    private async Task<RunnerContact> LoadRunnerContactAsync(string runnerSettingsFileName)
        => JsonConvert.DeserializeObject<RunnerContact>(await File.ReadAllTextAsync(runnerSettingsFileName));


    /// <summary>
    /// Overwrites the stored project bytes and then saves the contact's settings. A master task
    /// also gets a new download time and, when actualVersion is given, a new version, with a backup
    /// taken first. Any other task type is only re-saved.
    /// </summary>
    public async Task<ITaskContact> UpdateTaskContactProjectAndVersionAsync(ITaskContact taskContactToUpdate,
        byte[] project,
        string actualVersion = null)
    {
        switch (taskContactToUpdate)
        {
            case MasterTaskContact masterTaskContact:
            {
                // Captured before the version may change, so BackupProject can tell whether this
                // download brings a new version.
                var oldVersion = masterTaskContact.Version;
                if (actualVersion != null)
                {
                    masterTaskContact.Version = actualVersion;
                }

                masterTaskContact.DownloadDateTime = DateTime.Now;
                // Must run before the write below, because it copies the project file still on
                // disk; after the write only the new bytes would be left to back up.
                BackupProject(masterTaskContact, oldVersion);
                await File.WriteAllBytesAsync(masterTaskContact.ProjectFilename, project);
                break;
            }
            case LocalTaskContact localTaskContact:
            {
                await File.WriteAllBytesAsync(localTaskContact.ProjectFilename, project);
                break;
            }
        }

        // Saving also stores the rollback file name and version that BackupProject may have set on
        // the contact.
        await SaveContactAsync(taskContactToUpdate);
        return taskContactToUpdate;
    }

    /// <summary>
    /// Copies the current project file into a Backup folder beside it and records that copy as the
    /// rollback target. Nothing happens when the project file is missing or has no parent folder.
    /// Example: stored version 1.2 and actualVersion 1.3 give rollbackVersion 1.2, which differs
    /// from Version 1.3, so the backup is refreshed and RollbackProjectVersion becomes 1.2. With
    /// actualVersion null the two match, and an existing backup with a recorded version is kept.
    /// </summary>
    private void BackupProject(MasterTaskContact contact, string rollbackVersion)
    {
        var filename = contact.ProjectFilename;
        if (!File.Exists(filename))
        {
            return;
        }

        var parentDirectory = Path.GetDirectoryName(filename);
        if (string.IsNullOrEmpty(parentDirectory))
        {
            return;
        }

        // Created on demand, so the first backup for a project also creates the folder.
        var backupDirectory = Path.Combine(parentDirectory, BackupFolderName);
        if (!Directory.Exists(backupDirectory))
        {
            Directory.CreateDirectory(backupDirectory);
        }

        // Keeps the project's own file name, so each project has one backup slot that each refresh
        // replaces.
        var backupFilename = Path.Combine(backupDirectory, Path.GetFileName(filename));

        // Only create backup when project is outdated. Otherwise keep projects rollback info as is.
        if (File.Exists(backupFilename)
            && !string.IsNullOrEmpty(contact.RollbackProjectVersion)
            && rollbackVersion.Equals(contact.Version))
        {
            return;
        }

        // Delete does nothing when the file is absent, and the copy overwrites anyway, so both
        // orders of events leave exactly one backup.
        File.Delete(backupFilename);
        File.Copy(filename, backupFilename, true);

        // Only changed on the contact object here; the caller's later SaveContactAsync persists
        // it.
        contact.RollbackProjectFilename = backupFilename;
        contact.RollbackProjectVersion = rollbackVersion;
    }

    /// <summary>
    /// Acts only on master task contacts that pass HasRollback; any other contact, or one without a
    /// usable backup, is left untouched and nothing is saved.
    /// </summary>
    public async Task RollbackProjectAsync(IContact contact)
    {
        switch (contact)
        {
            case MasterTaskContact masterTaskContact when HasRollback(masterTaskContact):
            {
                var filename = masterTaskContact.ProjectFilename;
                var backupName = masterTaskContact.RollbackProjectFilename;
                // The project file is deleted first because the copy below does not overwrite.
                File.Delete(filename);
                File.Copy(backupName!, filename);
                // Clearing the file name makes HasRollback false from now on, so a second rollback
                // in a row does nothing. The backup file itself stays on disk and
                // RollbackProjectVersion is kept.
                masterTaskContact.RollbackProjectFilename = null;
                // Version becomes the rolled-back version before saving, so the settings file
                // matches the restored project.
                masterTaskContact.Version = masterTaskContact.RollbackProjectVersion;
                await SaveContactAsync(masterTaskContact);
                break;
            }
        }
    }

    /// <summary>
    /// Prepares a task contact that passed loading: it is set to ready and its paths are built for
    /// the folder it came from.
    /// </summary>
    private static ITaskContact FillLoadedTaskContact(ITaskContact loadedContact)
    {
        loadedContact.SetReadyStatus();
        loadedContact.BuildPaths();
        return loadedContact;
    }

    private static LocalTaskContact FillFailedLocalTaskContact(string contactDisplayName)
    {
        var contact = new LocalTaskContact
        {
            Guid = Guid.NewGuid(),
            DisplayStyle = new DisplayStyle
            {
                DisplayName = contactDisplayName,
                IconBackground = IconHelper.GetColor(),
                IconLetters = IconHelper.GetIconSymbols(contactDisplayName)
            }
        };

        contact.SetInactiveStatus();

        contact.BuildPaths();

        return contact;
    }

    private async Task<MasterTaskContact> FillFailedMasterTaskContactAsync(string contactDisplayName,
        string contactSettingsFileName)
    {
        MasterTaskContact contact;
        try
        {
            contact = await LoadSingleMasterTaskContactAsync(contactSettingsFileName);
            // Throws if the parsed contact has no display style, and that case also falls into the
            // catch below.
            contact.DisplayStyle!.DisplayName = contactDisplayName;
        }
        catch (Exception)
        {
            contact = new MasterTaskContact
            {
                Guid = Guid.NewGuid(),
                DisplayStyle = new DisplayStyle
                {
                    DisplayName = contactDisplayName,
                    IconBackground = IconHelper.GetColor(),
                    IconLetters = IconHelper.GetIconSymbols(contactDisplayName)
                }
            };
        }

        contact.SetInactiveStatus();

        return contact;
    }

    /// <summary>
    /// Creates and saves a ready local task contact for a project file. Its display name comes from
    /// ContactHelper based on the file name and the names already in use, and its guid avoids every
    /// guid in allContacts.
    /// </summary>
    public async Task<LocalTaskContact> AddNewLocalTaskContactAsync(string projectFileName,
        List<IContact> allContacts)
    {
        var allContactsDisplayNames = allContacts.Select(x => x.DisplayStyle!.DisplayName).ToList();
        var createdTaskDisplayName = ContactHelper.GetDefaultUniqueDisplayName(projectFileName, allContactsDisplayNames);
        var contactToAdd = new LocalTaskContact
        {
            ProjectFilename = projectFileName,
            Guid =
                ContactHelper.MakeNewUniqueContactGuid(allContacts.Select(x => x.Guid).ToList()),
            DisplayStyle = new DisplayStyle
            {
                DisplayName = createdTaskDisplayName,
                IconBackground = IconHelper.GetColor(),
                IconLetters = IconHelper.GetIconSymbols(createdTaskDisplayName)
            },
        };

        // Status and paths are set before the save, since SaveContactAsync needs Paths to know
        // where to write.
        contactToAdd.SetReadyStatus();
        contactToAdd.BuildPaths();

        await SaveContactAsync(contactToAdd);
        return contactToAdd;
    }

    /// <summary>
    /// When the display name changed, the contact folder is renamed first. Paths are then rebuilt
    /// from the new name so the save below lands in the renamed folder. The comparison is ordinal,
    /// so a change in letter case alone also triggers a rename.
    /// </summary>
    public async Task<LocalTaskContact> EditLocalTaskContactAsync(LocalTaskContact contactToEdit, string oldDisplayName)
    {
        if (!oldDisplayName.Equals(contactToEdit.DisplayStyle!.DisplayName))
        {
            RenameContactDirectory(
                PathBuilder.BuildContactPath(oldDisplayName),
                PathBuilder.BuildContactPath(contactToEdit.DisplayStyle.DisplayName)
            );
        }

        contactToEdit.BuildPaths();

        await SaveContactAsync(contactToEdit);
        return contactToEdit;
    }

    public async Task<bool> CheckLocalTaskContactLoadingAsync(string contactSettingsFileName)
    {
        if (!File.Exists(contactSettingsFileName))
            return false;

        LocalTaskContact contact;

        try
        {
            contact = await LoadSingleLocalTaskContactAsync(contactSettingsFileName);
        }
        catch (Exception)
        {
            return false;
        }

        return VerifyContact(contact);
    }

    private async Task<LocalTaskContact> LoadSingleLocalTaskContactAsync(string contactSettingsFileName)
        => JsonConvert.DeserializeObject<LocalTaskContact>(await File.ReadAllTextAsync(contactSettingsFileName));

    /// <summary>
    /// Writes the downloaded project bytes into the new contact's own folder, then creates and
    /// saves a ready master task contact that records where it came from on the master.
    /// projectName, when given, replaces the master's project name as the base for the unique
    /// display name.
    /// </summary>
    public async Task<MasterTaskContact> AddNewMasterTaskContactAsync(MasterTaskInfo masterTaskInfo,
        List<IContact> allContacts, string? projectName = null)
    {
        var allContactsDisplayNames = allContacts.Select(x => x.DisplayStyle!.DisplayName).ToList();
        var createdTaskDisplayName = ContactHelper.GetDefaultUniqueDisplayName(
            projectName ?? masterTaskInfo.ProjectName!,
            allContactsDisplayNames,
            isPath: false
        );

        // Uses the unique display name as both folder and file name, so the project lands in that
        // contact's Project folder; the path is empty if the write failed.
        var filename = await CopyProject(masterTaskInfo.Project!, createdTaskDisplayName);

        var contactToAdd = new MasterTaskContact
        {
            ProjectFilename = filename,
            StoredMasterConnectionName = masterTaskInfo.MasterConnectionName,
            StoredMasterProjectId = masterTaskInfo.ProjectId,
            StoredMasterProjectName = masterTaskInfo.ProjectName,
            Guid = ContactHelper.MakeNewUniqueContactGuid(allContacts.Select(x => x.Guid).ToList()),
            DisplayStyle = new DisplayStyle
            {
                DisplayName = createdTaskDisplayName,
                IconBackground = IconHelper.GetColor(),
                IconLetters = IconHelper.GetIconSymbols(createdTaskDisplayName)
            },
            MasterConnectionGuid = masterTaskInfo.MasterConnectionContactId,
            Version = masterTaskInfo.ActualVersion,
            DownloadDateTime = masterTaskInfo.DownloadDateTime
        };

        contactToAdd.SetReadyStatus();
        contactToAdd.BuildPaths();

        await SaveContactAsync(contactToAdd);
        return contactToAdd;
    }

    /// <summary>
    /// Extracts the project into a working folder and points the HTTP client at the master
    /// connector's address and token. It then lets the dependency service download what the project
    /// needs and deletes the working folder. Either service is skipped if it is not registered, but
    /// the connections service must be.
    /// </summary>
    public async Task LoadNugetForMasterTaskContactAsync(MasterTaskInfo masterTaskInfo)
    {
        var pathFile = DataProvider.PrepareDirectoryAndExtractFiles(masterTaskInfo.Project!, RobotStartedBy.Runner);
        var setting = Locator.Current.GetService<IRunnerConnectionsService>()!;
        var httpClient = Locator.Current.GetService<ObsaNex.Nuget.IHttpClientService>();
        
        // The client is set up before the download below, which is what lets the dependency
        // service reach the master with the current token.
        if (httpClient is not null)
        {
            httpClient.SetBearerToken(setting.MasterConnector.AccessToken);
            httpClient.SetBaseUrl(setting.MasterConnector.Uri.AbsoluteUri);
        }
        
        if (Locator.Current.GetService<ObsaNex.Nuget.ILocalDependencyService>() is {} api)
        {
            await api.DownloadAndInitializationFromProjectAsync(pathFile);
        }

        // Deleted only on the normal path; an exception from the steps above leaves the extracted
        // folder in place.
        Directory.Delete(pathFile, true);
    }

    /// <summary>
    /// Same rename-then-rebuild sequence as the local task edit, but the stored project and
    /// rollback paths are also rewritten by plain substring replacement of the old folder path.
    /// </summary>
    public async Task<MasterTaskContact> EditMasterTaskContactAsync(MasterTaskContact contactToEdit,
        string oldDisplayName)
    {
        if (!oldDisplayName.Equals(contactToEdit.DisplayStyle!.DisplayName))
        {
            var oldPath = PathBuilder.BuildContactPath(oldDisplayName);
            var newPath = PathBuilder.BuildContactPath(contactToEdit.DisplayStyle.DisplayName);
            RenameContactDirectory(oldPath, newPath);
            // The downloaded project and its rollback copy lie in the contact's folder (CopyProject,
            // BackupProject), so they move with it.
            contactToEdit.ProjectFilename = contactToEdit.ProjectFilename?.Replace(oldPath, newPath);
            contactToEdit.RollbackProjectFilename = contactToEdit.RollbackProjectFilename?.Replace(oldPath, newPath);
        }

        // Must follow the rename, or the settings would be written to a folder that no longer
        // exists under the old name.
        contactToEdit.BuildPaths();

        await SaveContactAsync(contactToEdit);
        return contactToEdit;
    }

    public async Task<bool> CheckMasterTaskContactLoadingAsync(string masterTaskSettingsFilename)
    {
        if (!File.Exists(masterTaskSettingsFilename))
            return false;

        MasterTaskContact masterTask;

        try
        {
            masterTask = await LoadSingleMasterTaskContactAsync(masterTaskSettingsFilename);
        }
        catch (Exception)
        {
            return false;
        }

        return VerifyContact(masterTask);
    }

    /// <summary>
    /// True only for a master task contact that has a recorded rollback file and version, whose
    /// backup file still exists, and whose current version differs from the rollback version.
    /// Example: Version 1.3 with rollback 1.2 gives true; after RollbackProjectAsync both read 1.2
    /// and the file name is cleared, so it gives false.
    /// </summary>
    public bool HasRollback(IContact contact)
    {
        switch (contact)
        {
            case MasterTaskContact masterTaskContact:
            {
                if (string.IsNullOrEmpty(masterTaskContact.RollbackProjectFilename)
                    || string.IsNullOrEmpty(masterTaskContact.RollbackProjectVersion))
                {
                    return false;
                }

                if (!File.Exists(masterTaskContact.RollbackProjectFilename))
                {
                    return false;
                }

                if (masterTaskContact.Version.Equals(masterTaskContact.RollbackProjectVersion))
                {
                    return false;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the recorded rollback version without the checks HasRollback makes, so it can be
    /// non-null even when no rollback is possible.
    /// </summary>
    public string? GetRollbackVersion(IContact contact)
    {
        switch (contact)
        {
            case MasterTaskContact masterTaskContact:
                return masterTaskContact.RollbackProjectVersion;
        }

        return null;
    }

    private async Task<MasterTaskContact> LoadSingleMasterTaskContactAsync(string contactSettingsFileName)
        => JsonConvert.DeserializeObject<MasterTaskContact>(await File.ReadAllTextAsync(contactSettingsFileName));

    /// <summary>
    /// Makes sure the folder for this contact and its Project subfolder exist under the local
    /// application-data folder. The bytes are then written as &lt;name&gt;.zip. A failed write
    /// returns an empty string rather than throwing, but a failure creating the folders still
    /// throws.
    /// </summary>
    private async Task<string> CopyProject(byte[] project, string projectDisplayName)
    {
        var localFolder = Path.Combine( 
            Environment.GetFolderPath(
            Environment.SpecialFolder.LocalApplicationData),
            "EVVIVIO", "Runner", "Contacts", projectDisplayName);

        if (!Directory.Exists(localFolder))
        {
            Directory.CreateDirectory(localFolder);
        }

        var projectsFolder = Path.Combine(localFolder, ProjectFolderName);
        if (!Directory.Exists(projectsFolder))
        {
            Directory.CreateDirectory(projectsFolder);
        }

        try
        {
            // Example: display name Orders gives ...\Contacts\Orders\Project\Orders.zip, the
            // folder that GeLocalTaskProjectPath later searches.
            var projectFilename = Path.Combine(projectsFolder, projectDisplayName + ".zip");
            await File.WriteAllBytesAsync(projectFilename, project);
            return projectFilename;
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Loaded connections always start disconnected, whatever state was saved, and get paths for
    /// their folder.
    /// </summary>
    private static IConnectionContact FillLoadedConnectionContact(IConnectionContact? loadedContact)
    {
        loadedContact!.SetDisconnectedStatus();
        loadedContact.BuildPaths();
        return loadedContact;
    }

    private static MasterConnectionContact FillFailedMasterConnectionContact(string contactDisplayName)
    {
        var contact = new MasterConnectionContact
        {
            Guid = Guid.NewGuid(),
            DisplayStyle = new DisplayStyle
            {
                DisplayName = contactDisplayName
            },
            AutoConnect = false,
            Login = string.Empty,
            PasswordHash = Array.Empty<byte>(),
            Address = string.Empty
        };

        contact.SetInactiveStatus();

        contact.BuildPaths();
        return contact;
    }

    /// <summary>
    /// Copies only the address, login, password hash and auto-connect flag from the given contact
    /// into a new one with a unique name and guid. It is then saved as disconnected, and the
    /// original object is not saved.
    /// </summary>
    public async Task<MasterConnectionContact>
        AddNewMasterConnectionContactAsync(MasterConnectionContact masterConnectionContact,
            List<IContact> allContacts)
    {
        var allContactsDisplayNames = allContacts.Select(x => x.DisplayStyle!.DisplayName).ToList();
        var createdConnectionDisplayName = ContactHelper.GetDefaultUniqueDisplayName(
            masterConnectionContact.DisplayStyle!.DisplayName!,
            allContactsDisplayNames
        );
        var contactToAdd = new MasterConnectionContact
        {
            Guid = ContactHelper.MakeNewUniqueContactGuid(allContacts.Select(x => x.Guid).ToList()),
            DisplayStyle = new DisplayStyle
            {
                DisplayName = createdConnectionDisplayName,
            },
            Address = masterConnectionContact.Address,
            Login = masterConnectionContact.Login,
            PasswordHash = masterConnectionContact.PasswordHash,
            AutoConnect = masterConnectionContact.AutoConnect
        };

        contactToAdd.SetDisconnectedStatus();
        contactToAdd.BuildPaths();

        await SaveContactAsync(contactToAdd);
        return contactToAdd;
    }

    /// <summary>
    /// Same rename, rebuild and save sequence as the local task edit, with no stored file paths to
    /// rewrite.
    /// </summary>
    public async Task<MasterConnectionContact> EditMasterConnectionContactAsync(
        MasterConnectionContact contactToEdit, string oldDisplayName)
    {
        if (!oldDisplayName.Equals(contactToEdit.DisplayStyle!.DisplayName))
        {
            RenameContactDirectory(
                PathBuilder.BuildContactPath(oldDisplayName),
                PathBuilder.BuildContactPath(contactToEdit.DisplayStyle.DisplayName)
            );
        }

        contactToEdit.BuildPaths();

        await SaveContactAsync(contactToEdit);
        return contactToEdit;
    }

    public async Task<MasterConnectionContact> LoadSingleMasterConnectionContactAsync(string contactSettingsFilename)
        => JsonConvert.DeserializeObject<MasterConnectionContact>(await File.ReadAllTextAsync(contactSettingsFilename));

    /// <summary>
    /// Same pattern as the other loading checks: a missing file, a parse error, null content or a
    /// failed VerifyContact give false.
    /// </summary>
    public async Task<bool> CheckMasterConnectionContactLoadingAsync(string masterConnectionSettingsFilename)
    {
        if (!File.Exists(masterConnectionSettingsFilename))
            return false;

        MasterConnectionContact masterConnection;

        try
        {
            masterConnection = await LoadSingleMasterConnectionContactAsync(masterConnectionSettingsFilename);
        }
        catch (Exception)
        {
            return false;
        }

        return VerifyContact(masterConnection);
    }

    /// <summary>
    /// Reuses the impact contact on disk that has the same master guid and task id, refreshing its
    /// names and saving it; otherwise it creates, saves and returns a new active one. A missing
    /// task name or master name throws ArgumentOutOfRangeException.
    /// </summary>
    public async Task<MasterTaskImpactContact> AddNewMasterTaskImpactContactAsync(
        MasterTaskImpactInfo masterTaskImpactInfo, List<IContact> allContacts)
    {
        var allContactsDisplayNames = allContacts.Select(x => x.DisplayStyle!.DisplayName).ToList();
        // Checked before any disk access, so a missing task name fails without touching files.
        var createdTaskImpactDisplayName = masterTaskImpactInfo.TaskName
                                           ?? throw new ArgumentOutOfRangeException(nameof(masterTaskImpactInfo));

        createdTaskImpactDisplayName = ContactHelper.GetDefaultUniqueDisplayName(
            createdTaskImpactDisplayName,
            allContactsDisplayNames,
            isPath: false);

        // Read fresh from disk each time, so a match is found even when the caller's list does not
        // hold impact contacts.
        var existingContacts = await LoadRecentMasterTaskImpactContactsAsync(allContacts);
        var existingContact = existingContacts.FirstOrDefault(x =>
                x.MasterConnectionGuid == masterTaskImpactInfo.MasterGuid
                && x.IdInMaster == masterTaskImpactInfo.TaskId
        );

        if (existingContact is { })
        {
            existingContact.TaskNameOnMaster = masterTaskImpactInfo.TaskName;
            existingContact.MasterContactDisplayName = masterTaskImpactInfo.MasterName
                                                       ?? throw new ArgumentOutOfRangeException(
                                                           nameof(masterTaskImpactInfo));

            // A name the user set is kept; only an untouched name follows the master's task name.
            if (!existingContact.NameWasChangedByUser)
            {
                existingContact.DisplayStyle!.DisplayName = createdTaskImpactDisplayName;
            }

            await SaveContactAsync(existingContact);

            return existingContact;
        }

        // The new contact gets the Active impact status directly and no ready or disconnected
        // status call like other kinds.
        var contactToAdd = new MasterTaskImpactContact
        {
            IdInMaster = masterTaskImpactInfo.TaskId,
            Guid = ContactHelper.MakeNewUniqueContactGuid(allContacts.Select(x => x.Guid).ToList()),
            TaskNameOnMaster = masterTaskImpactInfo.TaskName,
            Description = masterTaskImpactInfo.TaskDescription ?? string.Empty,
            MasterConnectionGuid = masterTaskImpactInfo.MasterGuid,
            MasterContactDisplayName = masterTaskImpactInfo.MasterName
                                       ?? throw new ArgumentOutOfRangeException(nameof(masterTaskImpactInfo)),
            MasterTaskImpactStatus = MasterTaskImpactStatus.Active,
            DisplayStyle = new DisplayStyle
            {
                DisplayName = createdTaskImpactDisplayName,
                IconBackground = IconHelper.GetColor(),
                IconLetters = IconHelper.GetIconSymbols(createdTaskImpactDisplayName)
            }
        };

        contactToAdd.BuildPaths();

        await Task.Delay(50);
        await SaveContactAsync(contactToAdd);
        return contactToAdd;
    }

    /// <summary>
    /// Returns null rather than throwing for a missing file, an unreadable file or a null result,
    /// so a single broken file is skipped by the loader.
    /// </summary>
    private async Task<MasterTaskImpactContact?> LoadMasterTaskImpactContactAsync(string contactSettingsFileName)
    {
        if (!File.Exists(contactSettingsFileName)) return null;

        try
        {
            var deserialized = JsonConvert.DeserializeObject<MasterTaskImpactContact>(
                await File.ReadAllTextAsync(contactSettingsFileName));
            deserialized?.BuildPaths();

            return deserialized;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public async Task UpdateMasterTaskImpactContactAsync(MasterTaskImpactContact contact)
    {
        await SaveContactAsync(contact);
    }

    public async Task<List<IContact>> LoadRecentContactsAsync()
    {
        var contacts = new List<IContact>();
        if (!Directory.Exists(PathBuilder.DefalutContactsFolderPath))
            return contacts;

        var parrentPath = new DirectoryInfo(PathBuilder.DefalutContactsFolderPath);
        var dirs = parrentPath.GetDirectories();

        for (var i = 0; i < dirs.Length; i++)
        {
            // The folder with this fixed name only has its default settings file deleted and is
            // never returned as a contact.
            if (dirs[i].Name.Equals("EVVIVIO Runner"))
            {
                if (dirs[i].GetFiles(PathBuilder.DefaultSettingsFilename).Length > 0)
                    dirs[i].GetFiles(PathBuilder.DefaultSettingsFilename)[0].Delete();
                continue;
            }

            // Runner folders are skipped because the runner is loaded separately by
            // GetRunnerContact.
            if (CheckContactSettingsFilename(dirs[i], PathBuilder.RunnerSettingsFilename))
                continue;

            string contactSettingsFilename;
            // The settings names are tested in a fixed order: default, local task, master
            // connection, master task. The first match decides the kind, and folders matching
            // none, such as impact and custom contact folders, add nothing here.
            if (CheckContactSettingsFilename(dirs[i], PathBuilder.DefaultSettingsFilename))
            {
                var fileInfo = dirs[i].GetFiles(PathBuilder.DefaultSettingsFilename)[0];
                contactSettingsFilename = Path.Combine(dirs[i].FullName, PathBuilder.LocalTaskSettingsFilename);
                // A default-named settings file is renamed to the local task name, but only when
                // no local task file exists yet; otherwise the default file stays and the local
                // one is loaded.
                if (!File.Exists(contactSettingsFilename))
                {
                    File.Move(fileInfo.FullName, contactSettingsFilename);
                }

                if (await CheckLocalTaskContactLoadingAsync(contactSettingsFilename))
                {
                    var loadedContact = await LoadSingleLocalTaskContactAsync(contactSettingsFilename);
                    loadedContact = (LocalTaskContact)FillLoadedTaskContact(loadedContact);
                    contacts.Add(loadedContact);
                }
                else
                {
                    // Returned anyway, so a broken folder still shows up as an inactive contact
                    // under its folder name.
                    var failedContact = FillFailedLocalTaskContact(dirs[i].Name);
                    contacts.Add(failedContact);
                }
            }
            else if (CheckContactSettingsFilename(dirs[i], PathBuilder.LocalTaskSettingsFilename))
            {
                contactSettingsFilename = Path.Combine(dirs[i].FullName, PathBuilder.LocalTaskSettingsFilename);
                if (await CheckLocalTaskContactLoadingAsync(contactSettingsFilename))
                {
                    var loadedContact = await LoadSingleLocalTaskContactAsync(contactSettingsFilename);
                    loadedContact = (LocalTaskContact)FillLoadedTaskContact(loadedContact);
                    contacts.Add(loadedContact);
                }
                else
                {
                    var failedContact = FillFailedLocalTaskContact(dirs[i].Name);
                    contacts.Add(failedContact);
                }
            }
            else if (CheckContactSettingsFilename(dirs[i], PathBuilder.MasterConnectionSettingsFilename))
            {
                contactSettingsFilename = Path.Combine(dirs[i].FullName, PathBuilder.MasterConnectionSettingsFilename);
                if (await CheckMasterConnectionContactLoadingAsync(contactSettingsFilename))
                {
                    var loadedContact = await LoadSingleMasterConnectionContactAsync(contactSettingsFilename);
                    loadedContact = (MasterConnectionContact)FillLoadedConnectionContact(loadedContact);
                    contacts.Add(loadedContact);
                }
                else
                {
                    var failedContact = FillFailedMasterConnectionContact(dirs[i].Name);
                    contacts.Add(failedContact);
                }
            }
            else if (CheckContactSettingsFilename(dirs[i], PathBuilder.MasterTaskSettingsFilename))
            {
                // Master task settings are checked last, so a folder that also holds a file
                // matching an earlier name is treated as that earlier kind.
                contactSettingsFilename = Path.Combine(dirs[i].FullName, PathBuilder.MasterTaskSettingsFilename);
                if (await CheckMasterTaskContactLoadingAsync(contactSettingsFilename))
                {
                    var loadedContact = await LoadSingleMasterTaskContactAsync(contactSettingsFilename);
                    loadedContact = (MasterTaskContact)FillLoadedTaskContact(loadedContact);
                    contacts.Add(loadedContact);
                }
                else
                {
                    var failedContact = await FillFailedMasterTaskContactAsync(dirs[i].Name, contactSettingsFilename);
                    failedContact.BuildPaths();

                    failedContact.ProjectFilename = GeLocalTaskProjectPath(failedContact.Paths!.ContactPath);
                    contacts.Add(failedContact);
                }
            }
        }

        // Impact contacts get their master's current name from connections loaded above. One is
        // kept only if it has a last message time set, or if its master was not found.
        var impactContacts = await LoadRecentMasterTaskImpactContactsAsync(contacts);
        contacts.AddRange(impactContacts.Where(x =>
            !x.LastMessageDateTime.Equals(default(DateTime)) || !x.MasterIsFound));

        return contacts;
    }

    /// <summary>
    /// Returns the first zip in the Project subfolder, or an empty string when the path is blank,
    /// the folder is missing or holds no zip. The file order from GetFiles decides which zip is
    /// first when there are several.
    /// </summary>
    private string GeLocalTaskProjectPath(string contactPath)
    {
        if (string.IsNullOrWhiteSpace(contactPath))
            return string.Empty;

        var projectFolderPath = Path.Combine(contactPath, ProjectFolderName);
        if (!Directory.Exists(projectFolderPath))
            return string.Empty;

        var zipFile = Directory.GetFiles(projectFolderPath, "*.zip").FirstOrDefault();
        if (zipFile is null)
            return string.Empty;

        return zipFile;
    }

    /// <summary>
    /// Loads every impact settings file under the contacts folder, skipping unreadable ones. When a
    /// master connection contact with the stored guid is in existingContacts, its display name
    /// overwrites the stored master name.
    /// </summary>
    public async Task<List<MasterTaskImpactContact>> LoadRecentMasterTaskImpactContactsAsync(IEnumerable<IContact> existingContacts)
    {
        var contacts = new List<MasterTaskImpactContact>();
        if (!Directory.Exists(PathBuilder.DefalutContactsFolderPath))
            return contacts;

        var parrentPath = new DirectoryInfo(PathBuilder.DefalutContactsFolderPath);
        var dirs = parrentPath.GetDirectories();

        foreach (var directoryInfo in dirs)
        {
            if (CheckContactSettingsFilename(directoryInfo, PathBuilder.MasterTaskImpactSettingsFilename))
            {
                var impactSettingsFile = Path.Combine(directoryInfo.FullName, PathBuilder.MasterTaskImpactSettingsFilename);
                var deserialized = await LoadMasterTaskImpactContactAsync(impactSettingsFile);

                if (deserialized is { })
                {
                    var master = existingContacts.FirstOrDefault(x =>
                        x is MasterConnectionContact k && k.Guid == deserialized.MasterConnectionGuid);
                    if (master is { })
                    {
                        deserialized.MasterContactDisplayName = master.DisplayStyle!.DisplayName;
                    }

                    contacts.Add(deserialized);    
                }
            }
        }

        return contacts;
    }

    /// <summary>
    /// Instantiates each concrete CustomContact type found in the library folder through its
    /// parameterless constructor. Each gets the short class name and its assembly name. The folder
    /// must exist, which TryCreateCustomContactsFolder ensures.
    /// </summary>
    public async Task<List<CustomContact>> LoadAllCustomContactsAsync()
    {
        var customContacts = new List<CustomContact>();

        var filenames = Directory.GetFiles(PathBuilder.DefaultCustomContactsLibsFolder).ToList();
        var assemblys = await LoadAssemblys(filenames);
        foreach (var assembly in assemblys)
        {
            foreach (var type in assembly.GetTypes())
            {
                if (!type.IsAbstract && typeof(CustomContact).IsAssignableFrom(type))
                {
                    var contact = (CustomContact)type.GetConstructor(Type.EmptyTypes)?.Invoke(null)!;

                    // Keeps only the text after the last dot, so a class name A.B.ShopContact
                    // becomes ShopContact.
                    contact.ClassName = (TypeDescriptor.GetClassName(contact) ?? string.Empty).Split('.').Last();
                    contact.LibName = assembly.GetName().Name!;

                    customContacts.Add(contact);
                }
            }
        }

        return customContacts;
    }

    /// <summary>
    /// Reads the init data file from each folder that has one. Null results are skipped, but a
    /// parse error is not caught and ends the whole call.
    /// </summary>
    public async Task<List<CustomContactInitData>> GetCustomContactsDataAsync()
    {
        var customContactsData = new List<CustomContactInitData>();
        if (!Directory.Exists(PathBuilder.DefalutContactsFolderPath))
            return customContactsData;

        var parrentPath = new DirectoryInfo(PathBuilder.DefalutContactsFolderPath);
        var dirs = parrentPath.GetDirectories();

        for (var i = 0; i < dirs.Length; i++)
        {
            if (CheckContactSettingsFilename(dirs[i], PathBuilder.CustomContactSettingsFilename))
            {
                var data = JsonConvert.DeserializeObject<CustomContactInitData>(
                    await File.ReadAllTextAsync(
                        Path.Combine(dirs[i].FullName,
                            PathBuilder.CustomContactSettingsFilename)
                    )
                );

                if (data is not null)
                    customContactsData.Add(data);
            }
        }

        return customContactsData;
    }

    /// <summary>
    /// Creates the library folder when it is missing, which LoadAllCustomContactsAsync needs before
    /// it lists files there.
    /// </summary>
    public async Task TryCreateCustomContactsFolder()
    {
        if (!Directory.Exists(PathBuilder.DefaultCustomContactsLibsFolder))
        {
            Directory.CreateDirectory(PathBuilder.DefaultCustomContactsLibsFolder);
        }
    }

    /// <summary>
    /// Loads files whose extension, without its dot and compared with case, equals
    /// PathBuilder.LibraryExtension; for example .x is compared as x. Files that fail to load are
    /// dropped without a message, so one bad library does not stop the rest.
    /// </summary>
    private async Task<List<Assembly>> LoadAssemblys(List<string> filenames)
    {
        var assemblies = new List<Assembly>();
        foreach (var filename in filenames)
        {
            if (File.Exists(filename)
                && Path.HasExtension(filename)
                && Path.GetExtension(filename).Trim('.').Equals(PathBuilder.LibraryExtension))
            {
                try
                {
                    assemblies.Add(Assembly.UnsafeLoadFrom(filename));
                }
                catch
                {
                }
            }
        }

        return assemblies;
    }

    /// <summary>
    /// Writes only the unread flag, unread count, stored unique name and last message time, not the
    /// whole contact. The write uses the same gate as SaveContactAsync, and a missing folder is
    /// created from the stored unique name first.
    /// </summary>
    private async Task SaveCustomContactSettingsAsync(CustomContact customContact)
    {
        var json = JsonConvert.SerializeObject(new CustomContactInitData()
        {
            HasUnreadMessagses = customContact.HasUnreadMessages,
            UnreadMessagesCount = customContact.UnreadMessagesCount,
            StoredUniqueObjectName = customContact.StoredUniqueObjectName,
            LastMessageDateTime = customContact.LastMessageDateTime
        }, Formatting.Indented);

        if (!Directory.Exists(customContact.Paths!.ContactPath))
            CreateContactFolder(customContact.StoredUniqueObjectName!);

        await semaphoreSlim.WaitAsync();

        try
        {
            await File.WriteAllTextAsync(customContact.Paths.ContactSettingsFilename, json);
        }
        finally
        {
            semaphoreSlim.Release();
        }
    }
}
