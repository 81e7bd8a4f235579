/*
 * Clicks a web element that is either found by search (option 0) or passed in (option 1). In a
 * debug run with highlighting enabled, the element is highlighted first and the activity waits for
 * the same duration. The click is then either programmatic, through WebElement.Click, or a
 * hardware click. A hardware click scrolls the element into view, reads its absolute rectangle on
 * screen, picks a point by PercentX and PercentY, and drives the FlaUI mouse at that point. If no
 * element is obtained, an exception with a resource message is thrown.
 */
using System;
using System.Threading.Tasks;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using VALVINOR.Enums;
using Web.Core;
using System.Drawing;
using VALVINOR.Core.Extensions;
using FlaUI.Core.Input;
using System.Xml.Serialization;
using VALVINOR.Core.Utils;
using System.Threading;
using Activities.Web.Properties;
using Activities.Web.Core;

namespace Activities.Web
{
    [LocalizableScreenName(nameof(Resources.ClickElement_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ClickElement_Description), typeof(Resources))]
    [Image(typeof(ClickElement), "Activities.Web.Icons.click_element.svg")]
    [PathIndex(40, 100)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsApps, PlatformCompatibilityTypes.Citrix)]
    public class ClickElement : AWebElementActivity
    {
        /// <summary>
        /// 'new' hides ABrowserActivity.Browser so this property can be bound to option 0. Execute
        /// reads this property, so a value set only on the base property is not used here.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ABrowserActivity_Browser_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ABrowserActivity_Browser_Description), typeof(Resources))]
        [IsRequired]
        [Options(0)]
        public new WebBrowser Browser { get; set; }

        /// <summary>
        /// Defaults to true. ClickType, HasScrollIntoView, PercentX and PercentY only take effect
        /// when this is false.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.Web_ClickElement_IsProgrammaticClick_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Web_ClickElement_IsProgrammaticClick_Description), typeof(Resources))]
        public bool IsProgrammatic { get; set; } = true;

        [LocalizableScreenName(nameof(Resources.Web_ClickElement_ClickType_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Web_ClickElement_ClickType_Description), typeof(Resources))]
        public MouseClickType ClickType { get; set; }

        [LocalizableScreenName(nameof(Resources.Web_ClickElement_HasScrollIntoView_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Web_ClickElement_HasScrollIntoView_Description), typeof(Resources))]
        public bool HasScrollIntoView { get; set; } = true;

        /// <summary>
        /// Percentage of the element's width measured from its left edge: 0 is the left edge, 50
        /// the centre and 100 the right edge. Values outside 0 to 100 land outside the element.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.Web_ClickElement_PercentX_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Web_ClickElement_PercentX_Description), typeof(Resources))]
        public int PercentX { get; set; } = 50;

        [LocalizableScreenName(nameof(Resources.Web_ClickElement_PercentY_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Web_ClickElement_PercentY_Description), typeof(Resources))]
        public int PercentY { get; set; } = 50;

        public override void Execute(int? optionID)
        {
            // Any optionID other than 0 or 1, including null, leaves this null and ends in the
            // not-found exception.
            WebElement webElement = null;

            switch (optionID)
            {
                case 0:
                    // Timeout is multiplied by 1000 before the call, so the default of 10 becomes
                    // 10000. The pause/cancel callback and the token let a long search be
                    // interrupted.
                    webElement = Browser.FindElement(SearchString, SearchBy, Timeout * 1000, CheckPauseOrCancel, CancellationToken);
                    break;

                case 1:
                    webElement = Element;
                    break;
            }

            if (webElement != null)
            {
                // Highlighting only happens when the script is running in Debug mode and highlight
                // settings exist with highlighting enabled. The wait that follows keeps the
                // highlight visible before the click. A cancel during the wait surfaces as an
                // exception from Wait.
                if (RunModeGetter.IsRun && RunModeGetter.RunMode == RunMode.Debug && DebugHighliteInfo != null && DebugHighliteInfo.EnableHighliteOnDebug)
                {
                    webElement.Highlight(DebugHighliteInfo.HighlitingMilleconds);
                    Task.Delay(DebugHighliteInfo.HighlitingMilleconds, CancellationToken).Wait();
                }

                if (IsProgrammatic)
                {
                    webElement.Click(Timeout * 1000);
                }
                else
                {
                    // Only this path uses ClickType and the percentage point. The programmatic
                    // path ignores them.
                    HardwareClickOn(webElement, HasScrollIntoView);
                }
            }
            else
            {
                throw new Exception(Activities.Web.Properties.Resources.Message_ElementNotFound);
            }
        }

        private void HardwareClickOn(WebElement element, bool hasScrollIntoView)
        {
            if (hasScrollIntoView)
            {
                // The scroll runs before the position is read, so the rectangle reflects where the
                // element sits after scrolling.
                element.MemberCall($"element.scrollIntoView();");
            }

            // Uses the same Timeout-to-milliseconds conversion as the search.
            Rectangle positionRectangle = element.GetAbsolutePosition(Timeout * 1000);

            // Worked example: with Left 100, Width 200 and PercentX 50, x is 100 + 200 × 0.5 =
            // 200. The 100f divisor forces float division, so PercentX 33 gives 0.33 instead of 0.
            float x = positionRectangle.Left + positionRectangle.Width * (PercentX / 100f);
            float y = positionRectangle.Top + positionRectangle.Height * (PercentY / 100f);

            // Convert.ToInt32 rounds to the nearest integer, with ties going to the even value:
            // 200.5 becomes 200 and 201.5 becomes 202.
            Point point = new Point(Convert.ToInt32(x), Convert.ToInt32(y));

            // ClickType values not listed here produce no click and no error.
            switch (ClickType)
            {
                case MouseClickType.Left:
                    Mouse.LeftClick(point);
                    break;

                case MouseClickType.Right:
                    Mouse.RightClick(point);
                    break;

                case MouseClickType.Double:
                    Mouse.LeftDoubleClick(point);
                    break;

                case MouseClickType.Middle:
                    Mouse.Click(point, FlaUI.Core.Input.MouseButton.Middle);
                    break;

                case MouseClickType.DownOnly:
                    // DownOnly and UpOnly move the cursor first and then only press or only
                    // release the left button, leaving the other half to a later action.
                    Mouse.Position = point;
                    Mouse.Down(FlaUI.Core.Input.MouseButton.Left);
                    break;

                case MouseClickType.UpOnly:
                    Mouse.Position = point;
                    Mouse.Up(FlaUI.Core.Input.MouseButton.Left);
                    break;
            }
        }

        /// <summary>
        /// A null or unknown optionID yields an empty representation.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            if (optionID != null)
            {
                switch (optionID)
                {
                    case 0:
                        return Activities.Web.Properties.Resources.ClickElement_Representation_Option0;
                    case 1:
                        return Activities.Web.Properties.Resources.ClickElement_Representation_Option1;
                }
            }

            return String.Empty;
        }
    }
}
