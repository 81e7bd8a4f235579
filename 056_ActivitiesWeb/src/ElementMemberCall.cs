/*
 * Runs JavaScript on a web element and stores the returned string in Result. Option 0 searches for
 * the element, while options 1 and 2 use the passed-in Element. Options 0 and 1 build the call
 * from the chosen Action: the enum name is converted into an "element.x();" expression. Option 2
 * sends CustomJsCode unchanged. Debug highlighting works as in ClickElement, and a missing element
 * throws the not-found message.
 */
using System;
using System.Threading.Tasks;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Attributes.OptionsAuxAttributes;
using VALVINOR.Core.Attributes.TypeEditorAttributes;
using VALVINOR.Core.TypeConverters;
using VALVINOR.Engine;
using VALVINOR.Enums;
using Web.Core;
using Activities.Web.Properties;
using Activities.Web.Enums;

namespace Activities.Web
{
    [LocalizableOptionList(typeof(Resources), nameof(Resources.AWebElementActivity_Option0), nameof(Resources.AWebElementActivity_Option1), nameof(Resources.ElementMemberCall_Option2))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.AWebElementActivity_Option0_Description), nameof(Resources.AWebElementActivity_Option1_Description), nameof(Resources.ElementMemberCall_Option2))]
    [LocalizableScreenName(nameof(Resources.ElementMemberCall_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ElementMemberCall_Description), typeof(Resources))]
    [Image(typeof(ClickElement), "Activities.Web.Icons.element_member_call.svg")]
    [PathIndex(40, 140)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsApps, PlatformCompatibilityTypes.Citrix)]
    public class ElementMemberCall : AWebElementActivity
    {
        /// <summary>
        /// Bound to options 0 and 1. Option 2 ignores it in favour of CustomJsCode.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ElementMemberCall_Member_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ElementMemberCall_Member_Description), typeof(Resources))]
        [Options(0, 1)]
        public ElementMember Action { get; set; }

        /// <summary>
        /// 'new' hides AWebElementActivity.Element so it can be bound to options 1 and 2 instead of
        /// only option 1. Execute reads this property.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.AWebElementActivity_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.AWebElementActivity_Element_Description), typeof(Resources))]
        [Options(1, 2)]
        [IsRequired]
        public new WebElement Element { get; set; }

        /// <summary>
        /// Bound to option 2 and passed to MemberCall exactly as entered.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ElementMemberCall_CustomJsCode_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ElementMemberCall_CustomJsCode_Description), typeof(Resources))]
        [IsRequired]
        [Options(2)]
        public string CustomJsCode { get; set; }

        [LocalizableScreenName(nameof(Resources.ElementMemberCall_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ElementMemberCall_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public string Result { get; set; }

        public override void Execute(int? optionID)
        {
            WebElement webElement = null;

            // Every value except 0 falls to default, including 1, 2 and null, so all of them use
            // Element.
            switch (optionID)
            {
                case 0:
                    webElement = Browser.FindElement(SearchString, SearchBy, Timeout * 1000, CheckPauseOrCancel, CancellationToken);
                    break;

                default:
                    webElement = Element;
                    break;
            }

            if (webElement != null)
            {
                // Highlight and wait happen before the JavaScript runs, so the element is visible
                // before it is changed. A cancel during the wait throws from Wait.
                if (RunModeGetter.IsRun && RunModeGetter.RunMode == RunMode.Debug && DebugHighliteInfo != null && DebugHighliteInfo.EnableHighliteOnDebug)
                {
                    webElement.Highlight(DebugHighliteInfo.HighlitingMilleconds);
                    Task.Delay(DebugHighliteInfo.HighlitingMilleconds, CancellationToken).Wait();
                }

                // Option 2 is checked here rather than in the switch, because options 1 and 2 both
                // reach this point with the passed-in Element.
                if (optionID == 2)
                {
                    Result = webElement.MemberCall(CustomJsCode);
                }
                else
                {
                    Result = webElement.MemberCall(GetJsMemberFrom(Action));
                }
            }
            else
            {
                throw new Exception(Activities.Web.Properties.Resources.Message_ElementNotFound);
            }
        }

        /// <summary>
        /// Lower-cases only the first character of the enum name and wraps it as a call. For
        /// example, a member named Focus would yield "element.focus();".
        /// </summary>
        private string GetJsMemberFrom(ElementMember member)
        {
            var jsMember = member.ToString();
            return $"element.{Char.ToLower(jsMember[0]) + jsMember.Substring(1)}();";
        }

        /// <summary>
        /// A null or unrecognized optionID falls through to the Option2 text, unlike ClickElement,
        /// which returns an empty string.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            if (optionID != null)
            {
                switch (optionID)
                {
                    case 0:
                        return Resources.ElementMemberCall_Representation_Option0;
                    case 1:
                        return Resources.ElementMemberCall_Representation_Option1;
                }
            }

            return Resources.ElementMemberCall_Representation_Option2;
        }
    }
}
