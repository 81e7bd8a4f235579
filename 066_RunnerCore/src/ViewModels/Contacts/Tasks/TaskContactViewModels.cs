using Runner.Core.Contacts.Tasks;

namespace Runner.Core.ViewModels.Contacts.Tasks
{
    public class LocalTaskContactViewModel : TaskContactViewModel
    {
        public LocalTaskContactViewModel(LocalTaskContact model) : base(model)
        {
        }

        public new LocalTaskContact Contact => (LocalTaskContact)_model;
    }

    public class MasterTaskContactViewModel : TaskContactViewModel
    {
        public MasterTaskContactViewModel(MasterTaskContact model) : base(model)
        {
            UpdateAdditionalInfo();
            UpdateStoredConnectionName();
        }

        public new MasterTaskContact Contact => (MasterTaskContact)_model;

        [ReactiveUI.Fody.Helpers.Reactive] public string AdditionalInfo { get; set; }
        [ReactiveUI.Fody.Helpers.Reactive] public string MasterConnectionInfo { get; set; }

        /// <summary>Shows the downloaded project version.</summary>
        public void UpdateAdditionalInfo() => AdditionalInfo = Contact.Version;

        public void UpdateStoredConnectionName() => MasterConnectionInfo = Contact.StoredMasterConnectionName;
    }
}
