/*
 * Moves keyboard focus to a desktop UI element. Option 0 finds the element by XPath with a bounded
 * retry, and any other option uses a UIElement supplied directly. Execute picks the UIA3 or MSAA
 * path from VisualDesktopProvider. Each path builds its own provider, runs the inherited search
 * loop, highlights the hit in debug runs and passes it to a FocusHelper overload, which chooses
 * native or regular focusing from IsNative. Only elements this activity searched for are disposed
 * afterwards; a supplied Element is left to its owner.
 */
using Activities.Desktop.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using System;
using VisualProvider.WindowsDesktop;

namespace Activities.Desktop
{
    [LocalizableScreenName(nameof(Desktop.Properties.Resources.Focus_ScreenName), typeof(Desktop.Properties.Resources))]
    [LocalizableDescription(nameof(Desktop.Properties.Resources.Focus_Description), typeof(Desktop.Properties.Resources))]
    [LocalizableOptionList(typeof(Desktop.Properties.Resources), nameof(Desktop.Properties.Resources.Focus_Option0), nameof(Desktop.Properties.Resources.Focus_Option1))]
    [LocalizableOptionsDescriptions(typeof(Desktop.Properties.Resources), nameof(Desktop.Properties.Resources.Focus_Option0_Description), nameof(Desktop.Properties.Resources.Focus_Option1_Description))]
    [ImageAttribute(typeof(Focus), @"Activities.Desktop.Icons.focus.svg")]
    [PathIndex(50, 70)]
    [Tags("Windows")]
    public class Focus : DesktopUISearchWithTimeOutBaseActivity
    {
        [LocalizableScreenName(nameof(Desktop.Properties.Resources.Focus_Element_ScreenName), typeof(Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Desktop.Properties.Resources.Focus_Element_Description), typeof(Desktop.Properties.Resources))]
        [Options(1)]
        [IsRequired]
        public UIElement Element { get; set; }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        [VisualProviderConverter(typeof(WindowsVisualProviderConverter))]
        [IsRequired]
        public string XPath { get; set; }

        /// <summary>
        /// Defaults to true, so FocusHelper calls FocusNative unless the checkbox is cleared. It
        /// has no effect when a supplied Element is not of the provider's element type, because
        /// that case falls back to Element.Focus().
        /// </summary>
        [LocalizableScreenName(nameof(Desktop.Properties.Resources.Focus_IsNative_ScreenName), typeof(Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Desktop.Properties.Resources.Focus_IsNative_Description), typeof(Desktop.Properties.Resources))]
        [IsCheckBox]
        public bool IsNative { get; set; } = true;

        /// <summary>
        /// Multiplied by DurationOfSecond and compared with elapsed milliseconds to bound the retry
        /// loop. Zero or a negative value skips the loop and makes exactly one GetElement attempt.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;
        public override void Execute(int? optionID)
        {
            // Only UIA3 and MSAA are handled; any other provider value leaves the method without
            // acting or throwing.
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:
                    ExecuteUIA3(optionID);
                    break;

                case VisualDesktopProvider.MSAA:
                    ExecuteMSAA(optionID);
                    break;
            }
        }
        public void ExecuteUIA3(int? optionID)
        {
            DesktopUIElementUIA3 element = null;
            var provider = new WindowsDesktopProvider();
            var dtStart = DateTime.Now;

            if (optionID == 0)
            {
                if (SearchTimeout > 0)
                {
                    // Polls until an element is found or the window runs out. For example, with
                    // SearchTimeout 4 and a DurationOfSecond of 1000, attempts continue while
                    // fewer than 4000 ms have passed since dtStart.
                    while (element == null && (DateTime.Now - dtStart).TotalMilliseconds < SearchTimeout * DurationOfSecond)
                    {
                        // Checked before every attempt, so a pause or cancel request takes effect
                        // between searches rather than after the whole window.
                        CheckPauseOrCancel();
                        element = GetElement(provider, XPath, TimeToSearchElement);
                    }
                }
                else
                {
                    element = GetElement(provider, XPath, TimeToSearchElement);
                }
                if (element != null)
                {
                    // Blocks until the debug highlight task completes, so focus is applied only
                    // after it.
                    HighliteOnDebugAsync(element).Wait();
                    FocusHelper(element);
                    // Disposed here because this method obtained it through the search; the
                    // option-1 path below never disposes the caller's Element.
                    element.Dispose();
                }
                else
                {
                    throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                }
            }
            else if (Element is DesktopUIElementUIA3 uiElement)
            {
                FocusHelper(uiElement);
            }
            else
            {
                // An Element of another type is focused through its own Focus method, ignoring
                // IsNative.
                Element.Focus();
            }
        }
        /// <summary>
        /// Follows ExecuteUIA3 step for step, but searches with WindowsDesktopProviderMSAA and
        /// works with DesktopUIElementMSAA.
        /// </summary>
        public void ExecuteMSAA(int? optionID)
        {
            DesktopUIElementMSAA element = null;
            var provider = new WindowsDesktopProviderMSAA();
            var dtStart = DateTime.Now;

            if (optionID == 0)
            {
                if (SearchTimeout > 0)
                {
                    while (element == null && (DateTime.Now - dtStart).TotalMilliseconds < SearchTimeout * DurationOfSecond)
                    {
                        CheckPauseOrCancel();
                        element = GetElement(provider, XPath, TimeToSearchElement);
                    }
                }
                else
                {
                    element = GetElement(provider, XPath, TimeToSearchElement);
                }
                if (element != null)
                {
                    HighliteOnDebugAsync(element).Wait();
                    FocusHelper(element);
                    element.Dispose();
                }
                else
                {
                    throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                }
            }
            else if (Element is DesktopUIElementMSAA uiElement)
            {
                FocusHelper(uiElement);
            }
            else
            {
                Element.Focus();
            }
        }
        /// <summary>
        /// optionID 0 maps to the XPath-search text; every other value, null included, maps to the
        /// option-1 text.
        /// </summary>
        public override string GetRepresentation(int? optionID) =>
            optionID == 0 ? Desktop.Properties.Resources.Focus_Option0_Representation : Desktop.Properties.Resources.Focus_Option1_Representation;

        /// <summary>
        /// Calls FocusNative when IsNative is set and the element's regular Focus otherwise; the
        /// MSAA overload below applies the same rule.
        /// </summary>
        private void FocusHelper(DesktopUIElementUIA3 element)
        {
            if (IsNative)
            {
                element.FocusNative();
            }
            else
            {
                element.Focus();
            }
        }
        private void FocusHelper(DesktopUIElementMSAA element)
        {
            if (IsNative)
            {
                element.FocusNative();
            }
            else
            {
                element.Focus();
            }
        }
    }
}
