/*
 * Adds a second way to target an element. Option 0 uses the inherited SearchString and SearchBy,
 * and option 1 takes an existing WebElement. The class attributes supply those two option entries.
 */
using VALVINOR.Core.Attributes;
using Web.Core;
using Activities.Web.Properties;

namespace Activities.Web
{
    [LocalizableOptionList(typeof(Resources), nameof(Resources.AWebElementActivity_Option0), nameof(Resources.AWebElementActivity_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.AWebElementActivity_Option0_Description), nameof(Resources.AWebElementActivity_Option1_Description))]
    public abstract class AWebElementActivity : ASearchElementActivity
    {
        /// <summary>
        /// Bound to option 1 only. A search result from another activity is passed in here instead
        /// of searching.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.AWebElementActivity_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.AWebElementActivity_Element_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired]
        public WebElement Element { get; set; }
    }
}
