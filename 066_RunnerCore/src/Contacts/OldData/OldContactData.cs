using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Contacts.Visual;

namespace Runner.Core.Contacts.OldData
{
    /// <summary>
    /// A copy of a contact's editable fields taken before an edit dialog: CompareData tells whether
    /// the edit changed anything, RestoreContact puts the copy back.
    /// </summary>
    public abstract class OldContactData<T> where T : IContact
    {
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        protected DisplayStyle Style { get; private set; }

        public virtual void CloneData(T contact)
        {
            DisplayName = contact.DisplayStyle?.DisplayName;
            Description = contact.Description;
            Style = new DisplayStyle
            {
                DisplayName = contact.DisplayStyle?.DisplayName,
                IconBackground = contact.DisplayStyle?.IconBackground,
                IconLetters = contact.DisplayStyle?.IconLetters,
                IconPath = contact.DisplayStyle?.IconPath
            };
        }

        /// <summary>True when the edited contact differs from the copy.</summary>
        public virtual bool CompareData(T contact) =>
            contact != null && (contact.DisplayStyle?.DisplayName != Style.DisplayName || contact.Description != Description
                || contact.DisplayStyle?.IconLetters != Style.IconLetters || contact.DisplayStyle?.IconBackground != Style.IconBackground
                || contact.DisplayStyle?.IconPath != Style.IconPath);

        public virtual void RestoreContact(T contact)
        {
            if (contact == null) return;
            contact.DisplayStyle = Style;
            contact.Description = Description;
        }
    }

    public class OldLocalTaskData : OldContactData<LocalTaskContact>
    {
        private string _projectFilename;
        private bool _writeSteps;

        public override void CloneData(LocalTaskContact contact)
        {
            base.CloneData(contact);
            _projectFilename = contact.ProjectFilename;
            _writeSteps = contact.WriteRobotStepsToHistory;
        }

        public override bool CompareData(LocalTaskContact contact) =>
            base.CompareData(contact) || contact != null && (contact.ProjectFilename != _projectFilename || contact.WriteRobotStepsToHistory != _writeSteps);

        public override void RestoreContact(LocalTaskContact contact)
        {
            base.RestoreContact(contact);
            if (contact == null) return;
            contact.ProjectFilename = _projectFilename;
            contact.WriteRobotStepsToHistory = _writeSteps;
        }
    }

    public class OldMasterTaskData : OldContactData<MasterTaskContact>
    {
        private bool _writeSteps;

        public override void CloneData(MasterTaskContact contact)
        {
            base.CloneData(contact);
            _writeSteps = contact.WriteRobotStepsToHistory;
        }

        public override bool CompareData(MasterTaskContact contact) =>
            base.CompareData(contact) || contact != null && contact.WriteRobotStepsToHistory != _writeSteps;

        public override void RestoreContact(MasterTaskContact contact)
        {
            base.RestoreContact(contact);
            if (contact != null) contact.WriteRobotStepsToHistory = _writeSteps;
        }
    }

    public class OldMasterConnectionData : OldContactData<MasterConnectionContact>
    {
        private string _address, _login;
        private byte[] _passwordHash;
        private bool _autoConnect;

        public override void CloneData(MasterConnectionContact contact)
        {
            base.CloneData(contact);
            _address = contact.Address;
            _login = contact.Login;
            _passwordHash = contact.PasswordHash?.ToArray();
            _autoConnect = contact.AutoConnect;
        }

        public override bool CompareData(MasterConnectionContact contact) =>
            base.CompareData(contact) || contact != null && (contact.Address != _address || contact.Login != _login
                || !(contact.PasswordHash ?? Array.Empty<byte>()).SequenceEqual(_passwordHash ?? Array.Empty<byte>()) || contact.AutoConnect != _autoConnect);

        public override void RestoreContact(MasterConnectionContact contact)
        {
            base.RestoreContact(contact);
            if (contact == null) return;
            contact.Address = _address;
            contact.Login = _login;
            contact.PasswordHash = _passwordHash;
            contact.AutoConnect = _autoConnect;
        }
    }

    public class OldMasterTaskImpactData : OldContactData<MasterTaskImpactContact>
    {
    }
}
