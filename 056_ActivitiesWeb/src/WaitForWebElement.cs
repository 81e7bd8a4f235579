/*
 * Waits for a web element to appear (option 0) or disappear (option 1), and throws
 * TimeoutException when the condition is not met within Timeout seconds. Appearance relies on a
 * single FindElement call with the full timeout. Disappearance polls FindElement with short probes
 * against a wall-clock deadline. Any other optionID, null included, throws
 * ArgumentOutOfRangeException in both Execute and GetRepresentation.
 */
using System;
using VALVINOR.Core.Attributes;
using Web.Core;
using Web.Core.VisualProvider;
using ActivityResources = Activities.Web.Properties.Resources;

namespace Activities.Web
{
    [LocalizableScreenName(nameof(WaitForWebElement_ScreenName), typeof(ActivityResources))]
    [LocalizableDescription(nameof(WaitForWebElement_Description), typeof(ActivityResources))]
    [LocalizableOptionList(typeof(ActivityResources), nameof(WaitForWebElement_Option0), nameof(WaitForWebElement_Option1))]
    [LocalizableOptionsDescriptions(typeof(ActivityResources), nameof(WaitForWebElement_Option0_Description), nameof(WaitForWebElement_Option1_Description))]
    [Image(typeof(WaitForWebElement), Resources.ImagesPath + "wait_for_web_element.svg")]
    [PathIndex(40, 60)]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.Windows, VALVINOR.Enums.PlatformCompatibilityTypes.CitrixWindows)]
    public class WaitForWebElement : ASearchElementActivity
    {
        [LocalizableScreenName(nameof(ASearchElementActivity_SearchBy_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ASearchElementActivity_SearchBy_Description), typeof(ActivityResources))]
        [IsRequired]
        public ElementSearchBy SearchBy { get; set; }

        [LocalizableScreenName(nameof(ASearchElementActivity_SearchString_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(ASearchElementActivity_SearchString_Description), typeof(ActivityResources))]
        [IsRequired]
        [VisualProviderAttribute(typeof(CompositeWebProvider))]
        [PickerModeConverterAttribute(typeof(WebPickerModeConverter))]
        public string SearchString { get; set; }

        /// <summary>
        /// Given in seconds, default 10. The two branches convert it differently: one multiplies it
        /// by 1000, the other adds it to UtcNow.
        /// </summary>
        [LocalizableScreenName(nameof(WaitForWebElement_Timeout_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(WaitForWebElement_Timeout_Description), typeof(ActivityResources))]
        [IsRequired]
        public int Timeout { get; set; } = 10;
        

        public override void Execute(int? optionID)
        {
            bool waitForAppearElement;
            switch (optionID)
            {
                case 0:
                    waitForAppearElement = true;
                    break;
                case 1:
                    waitForAppearElement = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(optionID));
            }
            if (waitForAppearElement)
            {
                var element = Browser.FindElement(SearchString, SearchBy, Timeout * 1000, CheckPauseOrCancel, CancellationToken);
                // There is no cancellation check here: a null element always ends in
                // TimeoutException, whatever caused it.
                if (element == null)
                    throw new TimeoutException(ActivityResources.Message_WaitForAppearTimeout);
            }
            else
            {
                // The deadline is fixed before polling starts; with Timeout 10, the loop keeps
                // probing for about 10 seconds plus the last probe.
                var timeOut = DateTime.UtcNow.AddSeconds(Timeout);
                WebElement element;
                // The do-while guarantees at least one probe, so a Timeout of 0 or less still
                // checks once and throws if the element is present.
                do
                {
                    // Each probe passes 100 as its wait, which keeps every lookup short so the
                    // deadline is checked again often.
                    element = Browser.FindElement(SearchString, SearchBy, 100, CheckPauseOrCancel, CancellationToken);
                } while (DateTime.UtcNow < timeOut && element != null);
                // If the element is still present after the last probe, it did not disappear in
                // time.
                if (element != null)
                    throw new TimeoutException(ActivityResources.Message_WaitForDisappearTimeout);
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case 0:
                    return ActivityResources.WaitForWebElement_Representation_Option0;
                case 1:
                    return ActivityResources.WaitForWebElement_Representation_Option1;
                default:
                    throw new ArgumentOutOfRangeException(nameof(optionID));
            }
        }
    }
}
