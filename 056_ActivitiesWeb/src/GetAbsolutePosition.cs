/*
 * Finds a web element, either by searching the browser (option 0) or by taking a supplied element
 * (option 1), and outputs its absolute position as a Rectangle. In a debug run with highlighting
 * enabled, the element is highlighted and the activity waits the same time before measuring. When
 * no element is obtained, the activity throws an element-not-found exception.
 */
using System.Drawing;
using Activities.Web.Properties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using System;
using System.Threading.Tasks;
using Web.Core;
using Web.Core.Exceptions;

namespace Activities.Web
{
	[LocalizableScreenName("GetAbsolutePosition_ScreenName", typeof(Resources))]
    [LocalizableDescription("GetAbsolutePosition_Description", typeof(Resources))]
    [Image(typeof(GetAbsolutePosition), "Activities.Web.Icons.get_absolute_position.svg")]
    [PathIndex(40, 50)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsCopy, PlatformCompatibilityTypes.CitrixCopy)]
    public class GetAbsolutePosition : AWebElementActivity
    {
		/// <summary>
		/// Execute's option 0 search reads this Browser property.
		/// </summary>
		[LocalizableScreenName("ABrowserActivity_Browser_ScreenName", typeof(Resources))]
        [LocalizableDescription("ABrowserActivity_Browser_Description", typeof(Resources))]
        [IsRequired(true)]
        [Options(0)]
		public WebBrowser Browser { get; set; }
		
		[LocalizableScreenName("GetAbsolutePosition_ClientArea_ScreenName", typeof(Resources))]
		[LocalizableDescription("GetAbsolutePosition_ClientArea_Description", typeof(Resources))]
		[IsOut(true, false)]
		public Rectangle ClientArea { get; set; }

		public override void Execute(int? optionID)
        {
			WebElement element = null;
			// With any option other than 0 or 1, element stays null and the not-found exception
			// below is thrown.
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
		            // Blocks for as long as the highlight lasts, so it stays visible before the
		            // position is read; a cancelled token makes Wait throw and ends the activity.
		            Task.Delay(DebugHighliteInfo.HighlitingMilleconds, CancellationToken).Wait();
		        }

		        // The same timeout, converted to milliseconds, bounds the position query.
		        ClientArea = element.GetAbsolutePosition(Timeout * 1000);
		    }
			else
            {
                throw new Exception(Resources.Message_ElementNotFound);
            }
        }

        /// <summary>
        /// Options 0 and 1 get their own resource text; any other value, null included, yields an
        /// empty string.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case 0:
                    return Resources.GetAbsolutePosition_Representation_Option0;
                case 1:
                    return Resources.GetAbsolutePosition_Representation_Option1;
            }
            return string.Empty;
        }
    }
}
