/*
 * Polls for a SAP element at XPath until it appears (option 0) or disappears (option 1), and
 * throws TimeoutException once Timeout seconds have passed. Each pass builds a new ElementExists
 * check and then honours pause or cancel.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.SAP;
using Activities.SAP.Properties;
using System;
using static Activities.SAP.Properties.Resources;

namespace Activities.Desktop.Sap
{
    [LocalizableScreenName(nameof(Sap_WaitForElement_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Sap_WaitForElement_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Sap_WaitForElement_Option0), nameof(Sap_WaitForElement_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Sap_WaitForElement_Option0_Description), nameof(Sap_WaitForElement_Option1_Description))]
    [PathIndex(270, 40)]
    public class WaitForElement : BaseSapActivity
    {
        [LocalizableScreenName(nameof(Sap_WaitForElement_Timeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Sap_WaitForElement_Timeout_Description), typeof(Resources))]
        public int Timeout { get; set; } = 30;

        public override void Execute(int? optionID)
        {
            var startTime = DateTime.Now;
            var endTimeSpan = TimeSpan.FromSeconds(Timeout);
            // The limit is inclusive: with Timeout 30, passes keep running until more than 30
            // seconds have elapsed. There is no sleep between passes, so the pace depends on how
            // long ElementExists takes.
            while (DateTime.Now.Subtract(startTime) <= endTimeSpan)
            {
                var isElementExistsActivity = new ElementExists { XPath = XPath };
                // The existence check runs with a null option.
                isElementExistsActivity.Execute(null);
                if (isElementExistsActivity.Result)
                {
                    // Any option other than 0 or 1 never returns early and always ends in the
                    // timeout exception.
                    if (optionID is 0)
                        return;
                }
                else if (optionID is 1)
                {
                    return;
                }

                CheckPauseOrCancel();
            }

            throw new TimeoutException(Resources.Exception_WaitForElementTimeout);
        }

        public override string GetRepresentation(int? optionID)
        {
            return optionID is 0 ? Resources.Sap_WaitForElement_Option0_Representation : Resources.Sap_WaitForElement_Option1_Representation;
        }
    }
}
