/*
 * Specializes the connection contact view model for a MasterConnectionContact model and exposes
 * that model under its concrete type.
 */
using System.Reactive;
using ReactiveUI;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Connections;
using Runner.Core.Statuses;

namespace Runner.Core.ViewModels.Contacts.Connections;

public class MasterConnectionContactViewModel : ConnectionContactViewModel
{
    /// <param name="model">Контакт коннекшена.</param>
    public MasterConnectionContactViewModel(MasterConnectionContact model) : base(model)
    {
    }

    #region Public properties

    /// <summary>
    /// Hides the base Contact property, so callers using this type get a MasterConnectionContact
    /// without casting.
    /// </summary>
    public MasterConnectionContact Contact => (MasterConnectionContact)_model;

    #endregion
}
