/*
 * Reads the text of one desktop UI element and stores it in the Text output property. Execute
 * first branches on the inherited VisualDesktopProvider, UIA3 or MSAA, and the two branches differ
 * only in the provider object that performs the search. Under option 0 the element is found by
 * XPath, retrying until it appears or SearchTimeout runs out, and it is disposed after its text is
 * read. Under option 1 the given Element is read and left undisposed. If no element is available,
 * an InvalidOperationException is thrown before any text is read.
 */
using Activities.Desktop.Core;
using VALVINOR.Core.Attributes;
using Desktop.Core.Properties;
using System;
namespace Activities.Desktop
{
    [LocalizableScreenName(nameof(Resources.GetText_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GetText_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.GetText_Option0), nameof(Resources.GetText_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.GetText_Option0_Description), nameof(Resources.GetText_Option1_Description))]
    [Image(typeof(GetText), "Activities.Desktop.Icons.get_text.svg")]
    [PathIndex(50, 100)]
    [Tags("Windows")]
    public class GetText : DesktopUISearchWithTimeOutBaseActivity
    {
        /// <summary>
        /// Selector used only under option 0; the attached converters tie it to the Windows element
        /// picker and visual provider.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.XPathSearchBaseActivity_XPath_Description), typeof(Resources))]
        [Options(0)]
        [VisualProviderConverter(typeof(WindowsVisualProviderConverter))]
        [PickerModeConverter(typeof(WindowsPickerModeConverter))]
        [IsRequired(true)]
        public string XPath { get; set; }

        /// <summary>
        /// Element supplied directly under option 1; it is read but never disposed here.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GetText_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetText_Element_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired(true)]
        public UIElement Element { get; set; }


        /// <summary>
        /// Output value, set only after an element was found, so after a failed search it keeps
        /// whatever it held before.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GetText_Text_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetText_Text_Description), typeof(Resources))]
        [IsOut(true, false)]
        public string Text { get; set; }

        /// <summary>
        /// Search time limit for option 0, default 4; zero or a negative value means a single
        /// search attempt with no retry.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// Executes the Get Text activity
        /// </summary>
        public override void Execute(int? optionID)
        {
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:
                    {
                        UIElement element = null;
                        // Only an optionID of exactly 0 searches; 1, any other number and null all
                        // fall through to the Element property.
                        if (optionID == 0)
                        {
                            var desktopProvider = new WindowsDesktopProvider();

                            // Start time for the retry deadline, taken before the first attempt so
                            // time spent inside GetElement counts toward the limit.
                            var startTimer = DateTime.Now;
                            // search for timeout
                            if (SearchTimeout > 0)
                            {
                                // Each pass calls CheckPauseOrCancel before searching, so a pause
                                // or cancel takes effect between attempts rather than only at the
                                // end of the timeout.
                                while (true)
                                {
                                    // check if is paused
                                    CheckPauseOrCancel();

                                    element = GetElement(desktopProvider, XPath, TimeToSearchElement);

                                    // The deadline is checked after an attempt, so at least one
                                    // search always runs and the last one may end past the limit;
                                    // SearchTimeout is multiplied by DurationOfSecond to compare
                                    // it with the elapsed milliseconds.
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

                        // Blocks on the returned task so the text is read only after it completes.
                        HighliteOnDebugAsync(element).Wait();

                        Text = element.GetText();

                        // Only the element produced by this search is disposed; the caller-owned
                        // Element from option 1 stays open.
                        if (optionID == 0)
                        {
                            element.Dispose();
                        }

                        break;
                    }
                // Same flow as the UIA3 branch, with WindowsDesktopProviderMSAA doing the search.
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

                        HighliteOnDebugAsync(element).Wait();

                        Text = element.GetText();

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
            // Option 0 gets the XPath wording; every other value, null included, gets the option 1
            // wording.
            return optionID == 0 ? Resources.GetText_Option0_Representation : Resources.GetText_Option1_Representation;
        }
    }
}
