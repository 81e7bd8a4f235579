/*
 * Types the contents of a SecureString into a desktop element through
 * EnterTextBase.WriteTextToElement, always clearing the field first and never reading the value
 * back to check it.
 */
using VALVINOR.Core.Attributes;
using System.Net;
using System.Security;

namespace Activities.Desktop
{
    /// <summary>
    /// Activity for entering secure text.
    /// </summary>
    [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.EnterSecureTextElement_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
    [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.EnterSecureTextElement_Description), typeof(global::Desktop.Core.Properties.Resources))]
    [Image(typeof(DesktopUIBaseActivity), "Activities.Desktop.Icons.enter_text_element_secure.svg")]
    [LocalizablePath(nameof(global::Desktop.Core.Properties.Resources.DesktopKeyboardActivity_Path), typeof(global::Desktop.Core.Properties.Resources))]
    [PathIndex(50, 120, 20)]
    [Tags(Constants.Tags.Input, Constants.Tags.Keyboard, Constants.Tags.Windows)]
    public class EnterSecureTextElement : EnterTextBase
    {
        /// <summary>
        /// Gets or sets secure string.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.EnterSecureTextElement_SecureString_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.EnterSecureTextElement_SecureString_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public SecureString Text { get; set; }

        /// <inheritdoc />
        public override void Execute(int? optionID)
        {
            // NetworkCredential.Password converts the SecureString into an ordinary managed
            // string, which is the form WriteTextToElement accepts.
            var insecureString = new NetworkCredential(string.Empty, Text).Password;
            // clearBefore is true and checkingValue is false, so the secret is never read back
            // from the element for comparison.
            WriteTextToElement(insecureString, optionID, true, false);
        }
    }
}
