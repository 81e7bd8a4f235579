/*
 * Starts an SAP transaction by passing the Transaction text to a SapGuiProvider built with its
 * parameterless constructor. It derives directly from BaseRemoteSapActivity, so it has no XPath
 * property, no element search and no debug highlighting. Execute ignores optionID, and the
 * activity is marked Deprecated.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.SAP.Core;
using Desktop.Core.Properties;
using Activities.Desktop.SAP;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Activities.Desktop.Attributes;

namespace Activities.SAP
{
    [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.StartTransaction_ScreenName), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.StartTransaction_Description), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.SAP.Properties.Resources.StartTransaction_Representation), typeof(Activities.SAP.Properties.Resources))]
    [LocalizablePath(nameof(Activities.SAP.Properties.Resources.SapActivity_Path),typeof(Activities.SAP.Properties.Resources))]
    [Image(typeof(BaseSapActivity), "Activities.SAP.Icons.sap.png")]
    [Deprecated]
    [PathIndex(270, 160)]
    public class StartTransaction : BaseRemoteSapActivity
    {
        #region Properties

        /// <summary>
        /// Passed unchanged to SapGuiProvider.StartTransaction; Execute does not check it first.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.StartTransaction_Transaction_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.StartTransaction_Transaction_Description), typeof(Activities.SAP.Properties.Resources))]
        public string Transaction { get; set; }

        #endregion

        #region Methods

        public override void Execute(int? optionID)
        {
            // Uses the parameterless constructor, while the other activities here pass
            // SearchTimeout.
            SapGuiProvider provider = new SapGuiProvider();
            provider.StartTransaction(Transaction);
        }
        #endregion
    }
}
