/*
 * Base for SAP activities that are handed to a remote runtimer rather than run in-process.
 * GetRemoteRuntimer returns a Citrix runtimer when RuntimerKind is Citrix and null for any other
 * kind, and Execute does no work of its own.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Remote;
using Activities.Desktop.Core;
using Activities.SAP;
using Activities.SAP.Properties;

namespace Activities.Desktop.SAP
{
    [LocalizablePath(nameof(Resources.SapActivity_Path), typeof(Resources))]
    [Image(typeof(BaseSapActivity), "Activities.SAP.Icons.sap.svg")]
    public abstract class BaseRemoteSapActivity : Activity, IRemoteActivity, ICitrixRuntimerActivity
    {
        #region Properties

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.RuntimerKind_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.RuntimerKind_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public RuntimerKind RuntimerKind { get; set; }

        #endregion

        #region Public Methods

        public IRemoteRuntimer? GetRemoteRuntimer(int? selectedOption)
        {
            // selectedOption is ignored here, so the result depends only on RuntimerKind.
            return RuntimerKind switch
            {
                RuntimerKind.Citrix => this.GetCitrixRuntimer(),
                _ => null,
            };
        }

        public override void Execute(int? optionID)
        {
            //its empty because it implements IRemoteActivity interface.
        }

        #endregion
    }
}
