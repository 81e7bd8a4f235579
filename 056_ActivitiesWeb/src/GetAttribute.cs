/*
 * Reads a named property from a web element found by search (option 0) or given directly (option
 * 1) and stores it as a string output. In a debug run with highlighting enabled, the element is
 * highlighted and the activity pauses for that time before reading. An unknown option throws
 * ArgumentException instead of returning quietly.
 */
using Activities.Web.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using System;
using System.Threading.Tasks;
using VALVINOR.Core;
using Web.Core;
using Web.Core.Exceptions;

namespace Activities.Web
{
    [LocalizableScreenName("GetAttribute_ScreenName", typeof(Resources))]
    [LocalizableDescription("GetAttribute_Description", typeof(Resources))]
    [Image(typeof(FindElement), "Activities.Web.Icons.get_attribute.svg")]
    [PathIndex(40, 90)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsCopy, PlatformCompatibilityTypes.CitrixCopy)]
    public class GetAttribute : AWebElementActivity
    {
        [LocalizableScreenName("GetAttribute_PropertyName_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetAttribute_PropertyName_Description", typeof(Resources))]
        [IsRequired(true)]
        public string PropertyName { get; set; }

        [LocalizableScreenName("GetAttribute_ResultValue_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetAttribute_ResultValue_Description", typeof(Resources))]
        [IsOut(true, false)]
        public string ResultValue { get; set; }

		public override void Execute(int? optionID)
        {
            WebElement element;
			// Any other option, null included, throws ArgumentException whose message is the text
			// optionID.
			switch (optionID)
			{
				case 0:
					element = Browser.FindElement(SearchString, SearchBy, Timeout * 1000, CheckPauseOrCancel, CancellationToken);
					break;
				case 1:
					element = Element;
					break;
				default:
					throw new ArgumentException("optionID");
			}
		    if (RunModeGetter.IsRun && RunModeGetter.RunMode == VALVINOR.Engine.RunMode.Debug && DebugHighliteInfo != null && DebugHighliteInfo.EnableHighliteOnDebug)
            {
                element.Highlight(DebugHighliteInfo.HighlitingMilleconds);
                // Waits as long as the highlight lasts; a cancelled token makes Wait throw before
                // the property is read.
                Task.Delay(DebugHighliteInfo.HighlitingMilleconds, CancellationToken).Wait();
            }
		    // PropertyName is passed as entered and ResultValue is overwritten with whatever
		    // GetProperty returns.
		    ResultValue = element.GetProperty(PropertyName);
        }

        /// <summary>
        /// Only option 0 gets its own text; every other value, null included, gets the option 1
        /// text.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
			if (optionID == 0)
			{
				return Resources.GetAttribute_Representation_Option0;
			}
			return Resources.GetAttribute_Representation_Option1;
		}
    }
}
