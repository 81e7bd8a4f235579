/*
 * Starts a SAP transaction by passing the Transaction code to a new SapGuiProvider, with no
 * element search, timeout or option handling.
 */
using Activities.Desktop.Core.Sap;
using Activities.SAP;
using Activities.SAP.Properties;
using VALVINOR.Core.Attributes;

namespace Activities.Desktop.SAP
{
    [LocalizableScreenName("StartTransaction_ScreenName", typeof(Resources))]
    [LocalizableDescription("StartTransaction_Description", typeof(Resources))]
    [LocalizableRepresentation("StartTransaction_Representation", typeof(Resources))]
    [LocalizablePath("SapActivity_Path", typeof(Resources))]
    [Image(typeof(BaseSapActivity), "Activities.SAP.Icons.sap.svg")]
    [PathIndex(270, 160)]
    public class StartTransaction : BaseRemoteSapActivity
    {
        [LocalizableScreenName("StartTransaction_Transaction_ScreenName", typeof(Resources))]
        [LocalizableDescription("StartTransaction_Transaction_Description", typeof(Resources))]
        public string Transaction { get; set; }

        public override void Execute(int? optionID)
        {
            // Built without a timeout argument, unlike the search-based activities. Transaction is
            // passed through without a null or empty check here.
            SapGuiProvider sapGuiProvider = new SapGuiProvider();
            sapGuiProvider.StartTransaction(Transaction);
        }
    }
}
