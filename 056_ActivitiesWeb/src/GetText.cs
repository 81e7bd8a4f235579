/*
 * Finds a web element by search (option 0) or takes a supplied one (option 1) and reads its text
 * into Value, choosing inner text or plain text by TextType. In a debug run with highlighting
 * enabled, the element is highlighted and the activity pauses first. When no element is obtained,
 * a not-found exception is thrown unless cancellation was requested, in which case the activity
 * ends with Value unchanged.
 */
using Activities.Web.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using System;
using System.Threading.Tasks;
using VALVINOR.Core;
using Web.Core;
using Web.Core.Enums;
using Web.Core.Exceptions;

namespace Activities.Web
{
    [LocalizableScreenName("GetText_ScreenName", typeof(Resources))]
    [LocalizableDescription("GetText_Description", typeof(Resources))]
    [Image(typeof(GetText), "Activities.Web.Icons.get_text.svg")]
    [PathIndex(40, 80)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsCopy, PlatformCompatibilityTypes.CitrixCopy)]
    public class GetText : AWebElementActivity
    {
        /// <summary>
        /// Only WebTextType.InnerText selects inner text; every other value falls through to
        /// GetText.
        /// </summary>
        [LocalizableScreenName("GetText_TextType_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetText_TextType_Description", typeof(Resources))]
        public WebTextType TextType { get; set; }

        [LocalizableScreenName("GetText_Value_ScreenName", typeof(Resources))]
        [IsOut(true, false)]
        public string Value { get; set; }

        public override void Execute(int? optionID)
        {
            WebElement element = null;

            // Any other option leaves element null and leads to the not-found branch.
            if (optionID == 0)
            {
                element = Browser.FindElement(SearchString, SearchBy, Timeout * 1000, CheckPauseOrCancel, CancellationToken);
            }
            else if (optionID == 1)
            {
                element = Element;
            }

            if (element != null)
            {
                if (RunModeGetter.IsRun && RunModeGetter.RunMode == VALVINOR.Engine.RunMode.Debug && DebugHighliteInfo != null && DebugHighliteInfo.EnableHighliteOnDebug)
                {
                    element.Highlight(DebugHighliteInfo.HighlitingMilleconds);
                    // Waits as long as the highlight lasts; a cancelled token makes Wait throw
                    // before any text is read.
                    Task.Delay(DebugHighliteInfo.HighlitingMilleconds, CancellationToken).Wait();
                }

                // The InnerText choice calls GetInnerText and the Text choice calls GetText.
                if (TextType == WebTextType.InnerText)
                {
                    Value = element.GetInnerText();
                }
                else
                {
                    Value = element.GetText();
                }
            }
            else
            {
                // With the token cancelled, a null element is not reported as not found and the
                // activity returns quietly, keeping the earlier Value.
                if (!CancellationToken.IsCancellationRequested)
                    throw new Exception(Resources.Message_ElementNotFound);
            }
        }

        /// <summary>
        /// Only option 0 gets its own text; every other value, null included, gets the option 1
        /// text.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            if (optionID == 0)
            {
                return Resources.GetText_Representation_Option0;
            }
            return Resources.GetText_Representation_Option1;
        }
    }
}
