/*
 * Moves the mouse over one desktop UI element by calling its HoverOn method. Execute branches on
 * the inherited VisualDesktopProvider into UIA3 and MSAA paths that are identical except for the
 * search provider. Under option 0 the element is found by XPath, retried until found or until
 * SearchTimeout elapses, and disposed after hovering. Under option 1 the supplied Element is
 * hovered and kept. Labels for the activity itself come from
 * Activities.Desktop.Properties.Resources, while the shared XPath and timeout labels and the error
 * messages come from the Desktop.Core resource set.
 */
using Activities.Desktop.Core;
using Activities.Desktop.Properties;
using VALVINOR.Core.Attributes;
using System;

namespace Activities.Desktop
{
    [LocalizableScreenName(nameof(Resources.HoverOn_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.HoverOn_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.HoverOn_Option0), nameof(Resources.HoverOn_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.HoverOn_Option0_Description), nameof(Resources.HoverOn_Option1_Description))]
    [LocalizablePath("DesktopMouseActivity_Path", typeof(global::Desktop.Core.Properties.Resources))]
    [Image(typeof(HoverOn), "Activities.Desktop.Icons.hover_on.svg")]
    [PathIndex(50, 80, 10)]
    [Tags("Windows")]
    public class HoverOn : DesktopUISearchWithTimeOutBaseActivity
    {
        /// <summary>
        /// Option 0 selector; its labels are taken from the core resource set shared with the other
        /// XPath-based activities.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        [VisualProviderConverter(typeof(WindowsVisualProviderConverter))]
        [PickerModeConverter(typeof(WindowsPickerModeConverter))]
        [IsRequired(true)]
        public string XPath { get; set; }

        /// <summary>
        /// Option 1 input, hovered directly and never disposed by this activity.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.HoverOn_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.HoverOn_Element_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired(true)]
        public UIElement Element { get; set; }


        /// <summary>
        /// Retry limit for the option 0 search, default 4; zero or less means one attempt.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// Executes the Hover On activity
        /// </summary>
        public override void Execute(int? optionID)
        {
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:
                    {
                        UIElement element = null;
                        // Exactly 0 selects the XPath search; null and other values use Element.
                        if (optionID == 0)
                        {
                            var desktopProvider = new WindowsDesktopProvider();

                            // Taken before the first search so the deadline covers time spent
                            // inside GetElement.
                            var startTimer = DateTime.Now;
                            // search for timeout
                            if (SearchTimeout > 0)
                            {
                                // CheckPauseOrCancel runs before every attempt, letting a pause or
                                // cancel take effect between retries.
                                while (true)
                                {
                                    // check if is paused
                                    CheckPauseOrCancel();

                                    element = GetElement(desktopProvider, XPath, TimeToSearchElement);

                                    // Elapsed milliseconds are compared with SearchTimeout times
                                    // DurationOfSecond after each attempt, so one search always
                                    // happens and the last may end after the limit.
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

                        // The exception type here is Exception itself, so a handler written for a
                        // narrower type such as InvalidOperationException will not catch it.
                        if (element == null)
                        {
                            throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                        }

                        element.HoverOn();

                        // Only the element returned by this activity's search is disposed.
                        if (optionID == 0)
                        {
                            element.Dispose();
                        }

                        break;
                    }
                // Same steps as the UIA3 case, using WindowsDesktopProviderMSAA for the search.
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
                            throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                        }

                        element.HoverOn();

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

            // 0 maps to the XPath representation; null and every other value map to the Element
            // one.
            return optionID == 0 ? Resources.HoverOn_Option0_Representation : Resources.HoverOn_Option1_Representation;
        }
    }
}
