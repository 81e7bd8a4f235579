/*
 * Types a plain-text Keys value into a web element by handing it to the shared SendKeys routine of
 * SendKeysInElementBace, which does the element lookup, debug highlighting and the optional value
 * check.
 */
using VALVINOR.Core.Attributes;
using System.Runtime.ConstrainedExecution;
using System.Security;
using Web.Core;
using ActivityResources = Activities.Web.Properties.Resources;

namespace Activities.Web
{
    [LocalizableScreenName(nameof(SendKeysInElement_ScreenName), typeof(ActivityResources))]
    [LocalizableDescription(nameof(SendKeysInElement_Description), typeof(ActivityResources))]
    [Image(typeof(SendKeysInElement), Resources.ImagesPath + "send_keys_in_element.svg")]
    [PathIndex(40, 110)]
    [Tags("Input", "Keyboard")]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.Windows, VALVINOR.Enums.PlatformCompatibilityTypes.CitrixWindows)]
    public class SendKeysInElement : SendKeysInElementBace
    {
        [LocalizableScreenName(nameof(SendKeysInElement_Keys_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(SendKeysInElement_Keys_Description), typeof(ActivityResources))]
        [IsRequired]
        public string Keys { get; set; }

        /// <summary>
        /// When true, the base routine throws after typing unless the element's text contains Keys;
        /// it is off by default.
        /// </summary>
        [LocalizableScreenName(nameof(SendKeysInElement_CheckingValue_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(SendKeysInElement_CheckingValue_Description), typeof(ActivityResources))]
        public bool ValueCheck { get; set; } = false;

        public override void Execute(int? optionID)
        {
            // optionID is passed through unchanged, so 0 searches for the element and 1 uses the
            // supplied one.
            SendKeys(Keys, optionID, ValueCheck);
        }
    }
}
