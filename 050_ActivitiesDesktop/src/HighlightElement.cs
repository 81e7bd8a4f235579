/*
 * Draws a highlight on one desktop UI element for a chosen length of time. Execute follows the
 * inherited VisualDesktopProvider into a UIA3 or an MSAA branch; both do the same work and differ
 * only in the provider that performs the XPath search. Under option 0 the element is located
 * through XPath, with retries bounded by SearchTimeout, and it is disposed once highlighted. Under
 * option 1 the given Element is highlighted and left undisposed. If no element is available, an
 * InvalidOperationException is thrown and nothing is highlighted.
 */
using Activities.Desktop.Core;
using VALVINOR.Core.Attributes;
using Desktop.Core.Properties;
using System;

namespace Activities.Desktop
{
    [LocalizableScreenName(nameof(Resources.HighlightElement_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.HighlightElement_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.HighlightElement_Option0), nameof(Resources.HighlightElement_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.HighlightElement_Option0_Description), nameof(Resources.HighlightElement_Option1_Description))]
    [Image(typeof(HighlightElement), "Activities.Desktop.Icons.highlight_element.svg")]
    [PathIndex(50, 60)]
    [Tags("Windows")]
    public class HighlightElement : DesktopUISearchWithTimeOutBaseActivity
    {
        /// <summary>
        /// XPath selector, read only under option 0.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.XPathSearchBaseActivity_XPath_Description), typeof(Resources))]
        [Options(0)]
        [VisualProviderConverter(typeof(WindowsVisualProviderConverter))]
        [PickerModeConverter(typeof(WindowsPickerModeConverter))]
        [IsRequired(true)]
        public string XPath { get; set; }

        /// <summary>
        /// Element used as is under option 1; this activity never disposes it.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.HighlightElement_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.HighlightElement_Element_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired(true)]
        public UIElement Element { get; set; }

        /// <summary>
        /// Highlight duration in whole seconds; it has no initializer, so it is 0 unless set, and
        /// it is scaled by DurationOfSecond before being passed to Highlight.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.HighlightElement_Seconds_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.HighlightElement_Seconds_Description), typeof(Resources))]
        public int Seconds { get; set; }

        /// <summary>
        /// Option 0 search limit in seconds, default 4; values of zero or below give exactly one
        /// search attempt.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// Executes the Highlight activity
        /// </summary>
        public override void Execute(int? optionID)
        {
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:

                    {
                        UIElement element = null;
                        // optionID 0 means search; null or any other value uses Element.
                        if (optionID == 0)
                        {
                            var desktopProvider = new WindowsDesktopProvider();

                            // The deadline clock starts before the first attempt, so the whole
                            // search, GetElement calls included, is measured.
                            var startTimer = DateTime.Now;
                            // search for timeout
                            if (SearchTimeout > 0)
                            {
                                // The loop exits only on a found element or an expired deadline;
                                // CheckPauseOrCancel runs at the top of every pass.
                                while (true)
                                {
                                    // check if is paused
                                    CheckPauseOrCancel();

                                    element = GetElement(desktopProvider, XPath, TimeToSearchElement);

                                    // Example: with SearchTimeout 4 the loop keeps retrying until
                                    // elapsed milliseconds reach 4 * DurationOfSecond; the check
                                    // follows each attempt, so the final attempt may overrun the
                                    // limit.
                                    if (element != null || (DateTime.Now - startTimer).TotalMilliseconds >= SearchTimeout * DurationOfSecond)
                                        break;
                                }
                            }
                            else
                            {
                                // With a non-positive SearchTimeout there is one attempt only, and
                                // its result is used directly.
                                element = GetElement(desktopProvider, XPath, TimeToSearchElement);
                            }

                        }
                        else
                        {
                            element = Element;
                        }

                        // Reached with null when the search timed out or, under option 1, when
                        // Element was never set.
                        if (element == null)
                        {
                            throw new InvalidOperationException(Resources.Message_ElementNotFound);
                        }

                        // highlight the element
                        element.Highlight(Seconds * DurationOfSecond);

                        // Disposal is limited to the element this branch found itself.
                        if (optionID == 0)
                        {
                            element.Dispose();
                        }

                        break;
                    }
                // Mirror of the UIA3 branch, searching through WindowsDesktopProviderMSAA instead.
                case VisualDesktopProvider.MSAA:
                    {
                        UIElement element = null;
                        if (optionID == 0)
                        {
                            var desktopProvider = new WindowsDesktopProviderMSAA();

                            var startTimer = DateTime.Now;
                            // search for timeout
                            if (SearchTimeout > 0)
                            {
                                while (true)
                                {
                                    // check if is paused
                                    CheckPauseOrCancel();

                                    element = GetElement(desktopProvider, XPath, TimeToSearchElement);

                                    if (element != null || (DateTime.Now - startTimer).TotalMilliseconds >= SearchTimeout * DurationOfSecond)
                                        break;
                                }
                            }
                            else
                            {
                                element = GetElement(desktopProvider, XPath, TimeToSearchElement);
                            }

                        }
                        else
                        {
                            element = Element;
                        }

                        if (element == null)
                        {
                            throw new InvalidOperationException(Resources.Message_ElementNotFound);
                        }

                        // highlight the element
                        element.Highlight(Seconds * DurationOfSecond);

                        if (optionID == 0)
                        {
                            element.Dispose();
                        }

                        break;
                    }
            }

        }

        /// <summary>
        /// Get the representation of the activity
        /// </summary>
        /// <param name="optionID">The option identifier.</param>
        public override string GetRepresentation(int? optionID)
        {
            // Anything other than 0, null included, selects the option 1 representation.
            return optionID == 0 ? Resources.HighlightElement_Option0_Representation : Resources.HighlightElement_Option1_Representation;
        }
    }
}
