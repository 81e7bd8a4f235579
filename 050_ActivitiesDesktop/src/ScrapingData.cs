/*
 * Reads tabular data from a Windows desktop UI, described by an XML string, into a DataTable. The
 * work is handed to ScrapingDataHelper along with a WindowsDesktopProvider, the row cap and a
 * pause/cancel callback. When RuntimerKind is Citrix the activity supplies a Citrix runtimer;
 * otherwise it supplies none.
 */
using System.Data;
using Activities.Desktop.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Remote;
using Desktop.Core.Helpers;

namespace Activities.Desktop
{
    [LocalizablePath("DesktopBaseActivity_Path", typeof(Properties.Resources))]
    [LocalizableScreenName("ScrapingData_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("ScrapingData_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("ScrapingData_Representation", typeof(Properties.Resources))]
    [Image(typeof(DesktopUIBaseActivity), "Activities.Desktop.Icons.scraping_data.svg")]
    [PathIndex(50, 140)]
    [Tags("Windows")]
    public class ScrapingData : VALVINOR.Core.Activity, IRemoteActivity, ICitrixRuntimerActivity
    {
        [LocalizableScreenName("ScrapingData_XmlString_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ScrapingData_XmlString_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string XmlString { get; set; }

        /// <summary>
        /// Row cap for the result; 0 or any negative value means no limit.
        /// </summary>
        [LocalizableScreenName("ScrapingData_MaxRows_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ScrapingData_MaxRows_Description", typeof(Properties.Resources))]
        [Options(new int[] { 0 })]
        public int MaxRows { get; set; } = 0;

        [LocalizableScreenName("RuntimerKind_ScreenName", typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription("RuntimerKind_Description", typeof(global::Desktop.Core.Properties.Resources))]
        public RuntimerKind RuntimerKind { get; set; }

        [LocalizableScreenName("ScrapingData_Result_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ScrapingData_Result_Description", typeof(Properties.Resources))]
        [IsOut(true, false)]
        public DataTable Result { get; set; }
    

        public override void Execute(int? optionID)
        {
            // Overwrites the property itself, so after a run with 0 it reads int.MaxValue rather
            // than 0.
            if (MaxRows <= 0)
            {
                MaxRows = int.MaxValue;
            }

            var provider = new WindowsDesktopProvider();
            // Blocks on the async helper through .Result, so a failure inside it surfaces wrapped
            // in an AggregateException. The CheckPauseOrCancel callback lets the helper check for
            // pause and cancel while it works.
            Result = ScrapingDataHelper.ScrapeDataFromPageAsync(XmlString, CancellationToken,
                       () => CheckPauseOrCancel(), provider, MaxRows)
                       .Result;
        }

        /// <summary>
        /// Explicit interface implementation, reachable only through an IRemoteActivity reference;
        /// the selected option is ignored.
        /// </summary>
        IRemoteRuntimer IRemoteActivity.GetRemoteRuntimer(int? selectedOption)
        {
            return RuntimerKind == RuntimerKind.Citrix ? this.GetCitrixRuntimer() : null;
        }
    }
}
