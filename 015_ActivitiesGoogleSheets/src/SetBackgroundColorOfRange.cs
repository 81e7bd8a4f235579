/*
 * Activity that colors the background of a range. Execute turns the Color text into a
 * System.Drawing.Color with ColorTranslator.FromHtml, then passes it to the service together with
 * the sheet name and the range.
 */
using Activities.GoogleSheets.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.GoogleSheets.Properties;
using System.Drawing;

namespace Activities.GoogleSheets
{
    [LocalizableScreenName(nameof(Resources.GoogleSheets_SetBackgroundColorOfRange_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GoogleSheets_SetBackgroundColorOfRange_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GoogleSheets_SetBackgroundColorOfRange_Description), typeof(Resources))]
    [PathIndex(80, 30, 70)]
    public class SetBackgroundColorOfRange : AGoogleSheetsActivity
    {
        /// <summary>
        /// SheetName is not marked required here, unlike Range and Color.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_SetBackgroundColorOfRange_SheetName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_SetBackgroundColorOfRange_SheetName_Description), typeof(Resources))]
        public string SheetName { get; set; } = Resources.GoogleSheets_DefaultSheetName;
        [LocalizableScreenName(nameof(Resources.GoogleSheets_SetBackgroundColorOfRange_Range_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_SetBackgroundColorOfRange_Range_Description), typeof(Resources))]
        [IsRequired(true)]
        public string Range { get; set; } = Resources.GoogleSheets_DefaultRange;
        /// <summary>
        /// Stored as text and converted only at run time. For example "#FF0000" becomes red 255,
        /// green 0, blue 0, and a known color name such as "Red" is also accepted.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_SetBackgroundColorOfRange_Color_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_SetBackgroundColorOfRange_Color_Description), typeof(Resources))]
        [IsRequired(true)]
        public string Color { get; set; } = Resources.GoogleSheets_DefaultColor;
        /// <summary>
        /// The conversion runs before the service is called. Text that FromHtml cannot parse
        /// therefore throws here, and the service is never reached.
        /// </summary>
        public override void Execute(int? optionID)
        {
            Service.SetBackgroundColorOfRange(
                SheetName,
                Range,
                ColorTranslator.FromHtml(Color)
            );
        }
    }
}
