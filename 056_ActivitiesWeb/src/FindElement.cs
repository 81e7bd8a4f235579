/*
 * Looks up page elements in the activity's browser by a search string and a search mode, waiting
 * up to a timeout given in seconds. Option 0 fills the single Result and option 1 fills the
 * Results list, and each option has its own representation text. SearchBy and SearchString are
 * redeclared with new, so the editor attributes written here apply to these properties and Execute
 * reads them rather than the hidden ones.
 */
using Activities.Web.Properties;
using Activities.Web;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using System.Collections.Generic;
using Web.Core;
using Web.Core.Exceptions;

namespace Activities.Web
{
    [LocalizableScreenName("FindElement_ScreenName", typeof(Resources))]
    [LocalizableDescription("FindElement_Description", typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), "FindElement_Option0", "FindElement_Option1")]
    [LocalizableOptionsDescriptions(typeof(Resources), "FindElement_Option0_Description", "FindElement_Option1_Description")]
    [Image(typeof(FindElement), "Activities.Web.Icons.find_element.svg")]
    [PathIndex(40, 40)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsCopy, PlatformCompatibilityTypes.CitrixCopy)]
    public class FindElement : ASearchElementActivity
    {
        /// <summary>
        /// Hides the inherited property with new: code in this class reads this one, while code
        /// holding the object as ASearchElementActivity reads the hidden one, and the two do not
        /// share a value.
        /// </summary>
        [LocalizableScreenName("ASearchElementActivity_SearchBy_ScreenName", typeof(Resources))]
        [LocalizableDescription("ASearchElementActivity_SearchBy_Description", typeof(Resources))]
        [IsRequired(true)]
        public new ElementSearchBy SearchBy { get; set; }

        [LocalizableScreenName("ASearchElementActivity_SearchString_ScreenName", typeof(Resources))]
        [LocalizableDescription("ASearchElementActivity_SearchString_Description", typeof(Resources))]
        [IsRequired(true)]
        [VisualProvider(typeof(global::Web.Core.VisualProvider.CompositeWebProvider))]
        [PickerModeConverter(typeof(WebPickerModeConverter))]
        public new string SearchString { get; set; }

        /// <summary>
        /// Seconds, default 10; Execute multiplies by 1000, so 10 becomes 10000 milliseconds, and
        /// the product stays within int range only up to 2147483 seconds.
        /// </summary>
        [LocalizableScreenName("ASearchElementActivity_Timeout_ScreenName", typeof(Resources))]
        [LocalizableDescription("ASearchElementActivity_Timeout_Description", typeof(Resources))]
        public int Timeout { get; set; } = 10;

        /// <summary>
        /// Set only by option 0; running option 1 leaves it as it was.
        /// </summary>
        [LocalizableScreenName("FindElement_Result_ScreenName", typeof(Resources))]
        [LocalizableDescription("FindElement_Result_Description", typeof(Resources))]
        [Options(0)]
        [IsOut(true, false)]
        public WebElement Result { get; set; }

        /// <summary>
        /// Set only by option 1 and replaced on each such run.
        /// </summary>
        [LocalizableScreenName("FindElement_Result_ScreenName", typeof(Resources))]
        [LocalizableDescription("FindElement_Results_Description", typeof(Resources))]
        [Options(1)]
        [IsOut(true, false)]
        public List<WebElement> Results { get; set; }

        public override void Execute(int? optionID)
        {
            // Any option other than 0 or 1, null included, matches no case, so no search is made
            // and neither output changes.
            switch (optionID)
            {
                case 0:
                    Result = Browser.FindElement(SearchString, SearchBy, Timeout * 1000, CheckPauseOrCancel, CancellationToken);
                    break;

                case 1:
                    Results = Browser.FindElements(SearchString, SearchBy, Timeout * 1000, CheckPauseOrCancel, CancellationToken);
                    break;
            }
        }

        /// <summary>
        /// Options 0 and 1 map to their resource strings; any other value, null included, yields an
        /// empty string.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case 0:
                    return Resources.FindElement_Representation_Option0;

                case 1:
                    return Resources.FindElement_Representation_Option1;

                default:
                    return "";
            }
        }
    }
}
