using System.Reactive;
using System.Reactive.Linq;
using ObsaNex.MasterConnection.MasterConnectors;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Arguments;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Contacts.Visual;
using Runner.Core.Localization;
using Runner.Core.Services;
using Runner.Core.Util;
using Splat;

namespace Runner.Core.ViewModels
{
    /// <summary>
    /// Common part of the contact edit dialogs: name, description and icon (letters, background
    /// colour or image), checked against the names of the other contacts.
    /// Apply writes the fields into the contact and answers Yes; Cancel answers Cancel.
    /// </summary>
    public abstract class EditContactViewModelBase<T> : ViewModelBase where T : IContact
    {
        private readonly List<string> _otherNames;

        /// <summary>The dialog type the contact's edit view picks an icon under (each view names its own).</summary>
        protected virtual DialogArgsFileType IconFileType => DialogArgsFileType.Image;

        protected EditContactViewModelBase(T contact, List<string>? contactNames)
        {
            Contact = contact;
            _otherNames = (contactNames ?? new List<string>()).Where(x => x != contact.DisplayStyle?.DisplayName).ToList();
            DisplayName = contact.DisplayStyle?.DisplayName;
            Description = contact.Description;
            DisplayIconLetters = contact.DisplayStyle?.IconLetters;
            IconPath = contact.DisplayStyle?.IconPath;
            DisplayIconBackgroundIndex = Math.Max(0, Array.IndexOf(IconHelper.GetArrayColors(), contact.DisplayStyle?.IconBackground));
            TaskIcon = IconHelper.GetIcon(contact.DisplayStyle);

            this.WhenAnyValue(x => x.DisplayName).Subscribe(name => IsNameOccupied = _otherNames.Contains(name ?? string.Empty));

            ApplyChangesCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                Apply();
                DialogResult = DialogResult.Yes;
                await CloseWindow.Handle(Unit.Default);
            });
            CancelChangesCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                DialogResult = DialogResult.Cancel;
                await CloseWindow.Handle(Unit.Default);
            });
            ChangeIconPathCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                var args = new FileDialogArgs { FileName = IconPath ?? string.Empty, FileType = IconFileType };
                var filter = new OpenFileDialogFilter { FilterName = "Images" };
                filter.Extensions.AddRange(PathBuilder.ImageExtensions);
                args.Filters.Add(filter);
                var path = await ShowFileDialog.Handle(args);
                if (!string.IsNullOrWhiteSpace(path))
                {
                    IconPath = path;
                    TaskIcon = IconHelper.GetIcon(new DisplayStyle { IconPath = path });
                }
            });
        }

        public T Contact { get; }

        public DialogResult DialogResult { get; set; } = DialogResult.None;

        [Reactive] public string? DisplayName { get; set; }
        [Reactive] public string? Description { get; set; }
        [Reactive] public string? DisplayIconLetters { get; set; }
        [Reactive] public int DisplayIconBackgroundIndex { get; set; }
        [Reactive] public string? IconPath { get; set; }
        [Reactive] public byte[] TaskIcon { get; set; }
        [Reactive] public string ErrorText { get; set; }
        [Reactive] public bool IsNameOccupied { get; set; }

        public ReactiveCommand<Unit, Unit> ApplyChangesCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelChangesCommand { get; }
        public ReactiveCommand<Unit, Unit> ChangeIconPathCommand { get; }
        public Interaction<Unit, Unit> CloseWindow { get; } = new();
        public Interaction<FileDialogArgs, string> ShowFileDialog { get; } = new();

        protected virtual void Apply()
        {
            var colors = IconHelper.GetArrayColors();
            Contact.DisplayStyle = new DisplayStyle
            {
                DisplayName = DisplayName,
                IconLetters = DisplayIconLetters,
                IconBackground = colors[Math.Clamp(DisplayIconBackgroundIndex, 0, colors.Length - 1)],
                IconPath = IconPath
            };
            Contact.Description = Description ?? string.Empty;
        }
    }

    public class EditLocalTaskContactViewModel : EditContactViewModelBase<LocalTaskContact>
    {
        private readonly List<string> _otherProjects;

        protected override DialogArgsFileType IconFileType => DialogArgsFileType.OpenImageFile;

        public EditLocalTaskContactViewModel(LocalTaskContact contact, List<string>? contactNames, List<string>? projectFileNames)
            : base(contact, contactNames)
        {
            _otherProjects = (projectFileNames ?? new List<string>()).Where(x => x != contact.ProjectFilename).ToList();
            ProjectPath = contact.ProjectFilename;
            WriteRobotStepsToHistory = contact.WriteRobotStepsToHistory;
            this.WhenAnyValue(x => x.ProjectPath).Subscribe(path => DisplayProjectPath = PathBuilder.BuildDisplayPath(path ?? string.Empty, 60));
            ChangeProjectPathCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                var args = new FileDialogArgs { FileName = ProjectPath ?? string.Empty, FileType = DialogArgsFileType.OpenFile };
                var filter = new OpenFileDialogFilter { FilterName = "Projects" };
                filter.Extensions.AddRange(PathBuilder.EvvivioProjectExtensions);
                args.Filters.Add(filter);
                var path = await ShowFileDialog.Handle(args);
                if (string.IsNullOrWhiteSpace(path))
                    return;
                if (_otherProjects.Contains(path))
                {
                    ErrorText = Resources.MainWindowViewModel_ChooseProject_ProjectExistsMessage;
                    return;
                }
                ErrorText = string.Empty;
                ProjectPath = path;
            });
        }

        [Reactive] public string? ProjectPath { get; set; }
        [Reactive] public string DisplayProjectPath { get; set; }
        [Reactive] public bool WriteRobotStepsToHistory { get; set; }
        public ReactiveCommand<Unit, Unit> ChangeProjectPathCommand { get; }

        protected override void Apply()
        {
            base.Apply();
            Contact.ProjectFilename = ProjectPath;
            Contact.WriteRobotStepsToHistory = WriteRobotStepsToHistory;
        }
    }

    public class EditMasterTaskContactViewModel : EditContactViewModelBase<MasterTaskContact>
    {
        private readonly IContactService? _contactService = Locator.Current.GetService<IContactService>();

        public EditMasterTaskContactViewModel(MasterTaskContact contact, List<string>? contactNames, List<string>? projectFileNames)
            : base(contact, contactNames)
        {
            WriteRobotStepsToHistory = contact.WriteRobotStepsToHistory;
            UpdateVersionFields();
        }

        [Reactive] public bool WriteRobotStepsToHistory { get; set; }
        [Reactive] public string Version { get; set; }
        [Reactive] public DateTime DownloadDateTime { get; set; }
        [Reactive] public bool HasRollback { get; set; }
        [Reactive] public string RollbackVersion { get; set; }
        public string StoredMasterConnectionName => Contact.StoredMasterConnectionName;
        public string StoredMasterProjectId => Contact.StoredMasterProjectId;
        public string StoredMasterProjectName => Contact.StoredMasterProjectName;

        /// <summary>Puts the previous project version back; false when there is none.</summary>
        public async Task<bool> RollbackProjectAsync()
        {
            if (_contactService == null || !_contactService.HasRollback(Contact))
                return false;
            await _contactService.RollbackProjectAsync(Contact);
            UpdateVersionFields();
            return true;
        }

        private void UpdateVersionFields()
        {
            Version = Contact.Version;
            DownloadDateTime = Contact.DownloadDateTime;
            HasRollback = _contactService?.HasRollback(Contact) ?? false;
            RollbackVersion = _contactService?.GetRollbackVersion(Contact);
        }

        protected override void Apply()
        {
            base.Apply();
            Contact.WriteRobotStepsToHistory = WriteRobotStepsToHistory;
        }
    }

    public class EditMasterTaskImpactContactViewModel : EditContactViewModelBase<MasterTaskImpactContact>
    {
        protected override DialogArgsFileType IconFileType => DialogArgsFileType.Icon;

        public EditMasterTaskImpactContactViewModel(MasterTaskImpactContact contact, List<string>? contactNames)
            : base(contact, contactNames)
        {
            ResetDisplayNameCommand = ReactiveCommand.Create(() => { DisplayName = Contact.TaskNameOnMaster; });
        }

        public ReactiveCommand<Unit, Unit> ResetDisplayNameCommand { get; }

        protected override void Apply()
        {
            var renamed = DisplayName != Contact.DisplayStyle?.DisplayName;
            base.Apply();
            Contact.NameWasChangedByUser |= renamed && DisplayName != Contact.TaskNameOnMaster;
        }
    }

    /// <summary>
    /// The Master connection dialog: address, login, password (stored encrypted), autoconnect, and a
    /// connection test that also reads the Master's version.
    /// </summary>
    public class EditMasterConnectionViewModel : EditContactViewModelBase<MasterConnectionContact>
    {
        /// <param name="contact">Null for a new connection ("+" / connection with the Master).</param>
        public EditMasterConnectionViewModel(MasterConnectionContact? contact, List<string>? contactNames)
            : base(contact ??= new MasterConnectionContact(), contactNames)
        {
            IsNewMasterConnection = string.IsNullOrEmpty(contact.Address);
            Address = contact.Address;
            Login = contact.Login;
            AutoConnect = contact.AutoConnect;
            Password = contact.PasswordHash is { Length: > 0 } hash && contact.PasswordHashCanDecrypted
                ? MasterPasswordEncryption.DecryptPassword(hash) : string.Empty;
            ConnectionTestCommand = ReactiveCommand.CreateFromTask(TestConnectionAsync);
        }

        [Reactive] public string Address { get; set; }
        [Reactive] public string Login { get; set; }
        [Reactive] public string Password { get; set; }
        [Reactive] public bool AutoConnect { get; set; }
        [Reactive] public string ConnectionTestText { get; set; }
        [Reactive] public string MasterVersionText { get; set; }
        [Reactive] public bool IsSuccessfulConnection { get; set; }
        [Reactive] public bool IsMasterVersionOk { get; set; }
        [Reactive] public bool IsNewMasterConnection { get; set; }
        public ReactiveCommand<Unit, Unit> ConnectionTestCommand { get; }

        private async Task TestConnectionAsync()
        {
            try
            {
                var connector = new MasterConnector(new Uri(Address), Login, Password);
                await connector.ConnectAsync();
                IsSuccessfulConnection = true;
                ConnectionTestText = Resources.ChatMessageBuilder_Connected;
                MasterVersionText = connector.MasterVersion?.ToString() ?? string.Empty;
                IsMasterVersionOk = connector.MasterVersion != null && connector.MasterVersion >= MasterApiVersions.ApiVersions.QueueItems;
                await connector.DisconnectAsync();
            }
            catch (Exception e)
            {
                IsSuccessfulConnection = false;
                IsMasterVersionOk = false;
                ConnectionTestText = e.Message;
                MasterVersionText = string.Empty;
            }
        }

        protected override void Apply()
        {
            base.Apply();
            Contact.Address = Address;
            Contact.Login = Login;
            Contact.PasswordHash = MasterPasswordEncryption.EncryptPassword(Password ?? string.Empty);
            Contact.PasswordHashCanDecrypted = true;
            Contact.AutoConnect = AutoConnect;
        }
    }
}
