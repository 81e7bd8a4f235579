/*
 * Selects an option in a web element that is either found by search or passed in directly, and
 * fails when no element is obtained unless the run is being cancelled.
 */
using VALVINOR.Core.Attributes;
using System;
using Web.Core;
using ActivityResources = Activities.Web.Properties.Resources;

namespace Activities.Web
{
    [LocalizableScreenName(nameof(SelectOption_ScreenName), typeof(ActivityResources))]
    [LocalizableDescription(nameof(SelectOption_Description), typeof(ActivityResources))]
    [Image(typeof(SelectOption), Resources.ImagesPath + "select_option.svg")]
    [PathIndex(40, 130)]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.Windows, VALVINOR.Enums.PlatformCompatibilityTypes.CitrixWindows)]
    public class SelectOption : AWebElementActivity
    {
        public override void Execute(int? optionID)
        {
            WebElement element = null;
            switch (optionID)
            {
                // Searches with SearchString and SearchBy, waiting Timeout seconds scaled by 1000.
                case 0:
                    element = Browser.FindElement(SearchString, SearchBy, Timeout*1000, CheckPauseOrCancel, CancellationToken);
                    break;
                case 1:
                    element = Element;
                    break;
            }
            // Options other than 0 and 1 leave element null and so also end in the not-found
            // exception; when cancellation is requested, a null element is ignored without an
            // error.
            if (element != null)
                element.SelectOption();
            else if (!CancellationToken.IsCancellationRequested)
                throw new Exception(ActivityResources.Message_ElementNotFound);
        }

        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case 0:
                    return ActivityResources.SelectOption_Representation_Option0;
                // Any optionID other than 0 falls here, null included.
                default:
                    return ActivityResources.SelectOption_Representation_Option1;
            }
        }
    }
}
