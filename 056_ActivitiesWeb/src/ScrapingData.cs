/*
 * Defines a browser step that reads tabular data from a page into a DataTable, and can follow a
 * next-page control. Execute picks one of two ScrapeDataFromPage overloads by option. Option 0
 * locates the table with XPath and waits up to SearchTableTimeout. Any other option, null
 * included, parses XmlString instead. Both paths share NextPageXpath, NextPageTimeout, MaxRows,
 * the cancellation token and the pause check, and the outcome is stored in Result.
 */
using VALVINOR.Core.Attributes;
using System;
using System.Data;
using VALVINOR.Core;
using Activities.Web.Properties;
using Web.Core;
using Web.Core.Extensions;
using Web.Core.VisualProvider;
using ActivityResources = Activities.Web.Properties.Resources;

namespace Activities.Web
{
    [LocalizableScreenName(nameof(ScrapingData_ScreenName), typeof(ActivityResources))]
    [LocalizableDescription(nameof(ScrapingData_Description), typeof(ActivityResources))]
    [LocalizableOptionList(typeof(ActivityResources), nameof(ScrapingData_Option0), nameof(ScrapingData_Option1))]
    [LocalizableOptionsDescriptions(typeof(ActivityResources), nameof(ScrapingData_Option0_Description), nameof(ScrapingData_Option1_Description))]
    [Image(typeof(ScrapingData), Resources.ImagesPath + "scraping_data.svg")]
    [PathIndex(40, 160)]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.Windows, VALVINOR.Enums.PlatformCompatibilityTypes.CitrixWindows)]
    public class ScrapingData : ABrowserActivity
    {
        /// <summary>
        /// Read only on option 0. Its picker mode is chosen per step through
        /// WebPickerModeConverter, whereas NextPageXpath below is fixed to the web picker.
        /// </summary>
        [LocalizableScreenName(nameof(ScrapingData_XPath_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ScrapingData_XPath_Description), typeof(ActivityResources))]
        [Options((int)EmbededOptions.Opt0)]
        [VisualProviderAttribute(typeof(CompositeWebProvider))]
        [PickerModeConverterAttribute(typeof(WebPickerModeConverter))]
        [IsRequired]
        public string XPath { get; set; }

        /// <summary>
        /// Read only when optionID is anything other than 0, where it replaces both XPath and
        /// SearchTableTimeout.
        /// </summary>
        [LocalizableScreenName(nameof(ScrapingData_XmlString_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ScrapingData_XmlString_Description), typeof(ActivityResources))]
        [Options((int)EmbededOptions.Opt1)]
        [IsRequired]
        public string XmlString { get; set; }

        [LocalizableScreenName(nameof(ScrapingData_NextPageXpath_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ScrapingData_NextPageXpath_Description), typeof(ActivityResources))]
        [VisualProviderAttribute(typeof(CompositeWebProvider))]
        [PickerModeAttribute(VALVINOR.Recorder.RecorderOrPickerMode.WebPicker)]
        public string NextPageXpath { get; set; }

        /// <summary>
        /// Zero or negative means no limit: Execute rewrites it to Int32.MaxValue before scraping.
        /// </summary>
        [LocalizableScreenName(nameof(ScrapingData_MaxRows_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ScrapingData_MaxRows_Description), typeof(ActivityResources))]
        public int MaxRows { get; set; }

        [LocalizableScreenName(nameof(ScrapingData_Result_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ScrapingData_Result_Description), typeof(ActivityResources))]
        [IsOut(true, false)]
        public DataTable Result { get; set; }

        /// <summary>
        /// Given in seconds; Execute multiplies it by 1000 before passing it on, so the default 20
        /// becomes 20000. The XmlString overload ignores it.
        /// </summary>
        [LocalizableScreenName(nameof(ScrapingData_SearchTableTimeout_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ScrapingData_SearchTableTimeout_Description), typeof(ActivityResources))]
        [Options((int)EmbededOptions.Opt0)]
        public int SearchTableTimeout { get; set; } = 20;

        [LocalizableScreenName(nameof(ScrapingData_NextPageTimeout_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ScrapingData_NextPageTimeout_Description), typeof(ActivityResources))]
        public int NextPageTimeout { get; set; } = 20;

        public override void Execute(int? optionID)
        {
            // The rewrite stays on the property, so after one run with MaxRows 0 the step keeps
            // Int32.MaxValue for later runs.
            if (MaxRows <= 0) MaxRows = Int32.MaxValue;
            switch (optionID)
            {
                case 0:
                    Result = Browser.ScrapeDataFromPage(XPath, SearchTableTimeout*1000, NextPageXpath, NextPageTimeout*1000, CancellationToken, CheckPauseOrCancel, MaxRows);
                    break;
                default:
                    // The same call without the table search timeout; NextPageTimeout is scaled
                    // the same way, so 20 becomes 20000.
                    Result = Browser.ScrapeDataFromPage(XmlString, NextPageXpath, NextPageTimeout * 1000, CancellationToken, CheckPauseOrCancel, MaxRows);
                    break;
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case 0:
                    return ActivityResources.ScrapingData_Representation_Option0;
                // Every optionID but 0, including null, shows the second representation, matching
                // the default branch in Execute.
                default:
                    return ActivityResources.ScrapingData_Representation_Option1;
            }
        }
    }
}
