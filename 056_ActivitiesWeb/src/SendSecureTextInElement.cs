/*
 * Types the contents of a SecureString into a web element, reusing the base SendKeys lookup and
 * typing path without its value check.
 */
using VALVINOR.Core.Attributes;
using System.Security;
using Web.Core;
using ActivityResources = Activities.Web.Properties.Resources;

namespace Activities.Web
{
    [LocalizableScreenName(nameof(SendSecureTextInElement_ScreenName), typeof(ActivityResources))]
    [LocalizableDescription(nameof(SendSecureTextInElement_Description), typeof(ActivityResources))]
    [Image(typeof(SendKeysInElement), Resources.ImagesPath + "send_secure_text_element.svg")]
    [PathIndex(40, 120)]
    [Tags("Input", "Keyboard")]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.Windows, VALVINOR.Enums.PlatformCompatibilityTypes.CitrixWindows)]
    public class SendSecureTextInElement : SendKeysInElementBace
    {
        [LocalizableScreenName(nameof(SendSecureTextInElement_SecureString_ScreenName), typeof(ActivityResources))]
        [LocalizableDescription(nameof(SendSecureTextInElement_SecureString_Description), typeof(ActivityResources))]
        [IsRequired]
        public SecureString Keys { get; set; }

        public override void Execute(int? optionID)
        {
            // NetworkCredential's Password property returns the secure string as a plain string;
            // the user name plays no part and is left empty.
            var plainKeys = new System.Net.NetworkCredential(string.Empty, Keys).Password;
            // checkingValue keeps its default of false here, so no read-back comparison is done.
            SendKeys(plainKeys, optionID);
        }
    }
}
