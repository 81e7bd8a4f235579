/*
 * Types Text into the element chosen by the EnterTextBase option, always clearing the field first.
 * ValueCheck controls whether the element is re-read afterwards to confirm it contains the text.
 */
using Activities.Desktop.Properties;
using VALVINOR.Core.Attributes;

namespace Activities.Desktop
{
    /// <summary>
    /// Activity for entering text in an element.
    /// </summary>
    [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.EnterTextElement_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
    [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.EnterTextElement_Description), typeof(global::Desktop.Core.Properties.Resources))]
    [LocalizablePath(nameof(global::Desktop.Core.Properties.Resources.DesktopKeyboardActivity_Path), typeof(global::Desktop.Core.Properties.Resources))]
    [Image(typeof(EnterTextElement), "Activities.Desktop.Icons.enter_text_element.svg")]
    [PathIndex(50, 120, 10)]
    [Tags(Constants.Tags.Input, Constants.Tags.Keyboard, Constants.Tags.Windows)]
    public class EnterTextElement : EnterTextBase
    {
        /// <summary>
        /// Gets or sets the text to write.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.EnterTextElement_Text_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.EnterTextElement_Text_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public string Text { get; set; } = "";

        /// <summary>
        /// Gets or sets bool that indicate check value after writing or not.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.EnterTextElement_CheckingValue_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.EnterTextElement_CheckingValue_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public bool ValueCheck { get; set; }

        /// <inheritdoc />
        public override void Execute(int? optionID)
        {
            // clearBefore is fixed to true. ValueCheck is passed as checkingValue, so when it is
            // on, a missing text after typing throws instead of finishing silently.
            WriteTextToElement(Text, optionID, true, ValueCheck);
        }
    }
}
