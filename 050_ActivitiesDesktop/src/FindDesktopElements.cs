/*
 * Finds desktop elements by XPath through the UIA3 or MSAA provider. Option 0 fills Element with
 * one match and option 1 fills Elements with every match. Each search method retries until it
 * finds something or SearchTimeout runs out. Every attempt is followed by a fixed pause, and pause
 * or cancel is checked between attempts. The timeout clock starts when Execute calls the search
 * method, and not finding anything leaves the outputs null or empty rather than throwing.
 */
using Activities.Desktop.Core;
using Activities.Desktop.Properties;
using VALVINOR.Core.Attributes;
using System;
using System.Collections.Generic;
using System.Threading;
using VisualProvider.WindowsDesktop;

namespace Activities.Desktop
{
    /// <summary>
    /// Activity for finding UI elements.
    /// </summary>
    [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_ScreenName), typeof(Activities.Desktop.Properties.Resources))]

    [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_Description), typeof(Activities.Desktop.Properties.Resources))]
    [LocalizableOptionList(typeof(Activities.Desktop.Properties.Resources), nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_Option0), nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_Option1))]
    [LocalizableOptionsDescriptions(typeof(Activities.Desktop.Properties.Resources), nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_Option0_Description), nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_Option1_Description))]
    [Image(typeof(FindDesktopElements), "Activities.Desktop.Icons.find_desktop_elements.svg")]
    [PathIndex(50, 30)]
    [Tags(Constants.Tags.Windows)]
    public class FindDesktopElements : DesktopUISearchWithTimeOutBaseActivity
    {
        /// <summary>
        /// Pause after every search attempt, including a successful one, so retries do not spin the
        /// CPU.
        /// </summary>
        private static readonly int WaitMillesondsAfterSearch = 200;

        /// <summary>
        /// Gets or sets the timeout in seconds to search UI element.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_SearchTimeout_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_SearchTimeout_Description), typeof(Activities.Desktop.Properties.Resources))]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// Gets or sets the found UIElement.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_Element_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_Element_Description), typeof(Activities.Desktop.Properties.Resources))]
        [Options(0)]
        [IsOut]
        public UIElement Element { get; set; }

        /// <summary>
        /// Gets or sets the list of the found UIElements (with the same XPath).
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_Elements_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.FindDesktopElements_Elements_Description), typeof(Activities.Desktop.Properties.Resources))]
        [Options(1)]
        [IsOut]
        public List<UIElement> Elements { get; set; }

        /// <summary>
        /// Performs action.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // A provider other than UIA3 or MSAA performs no search and leaves both outputs
            // unchanged.
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:
                    {
                        WindowsDesktopProvider provider = new WindowsDesktopProvider();
                        // Only an explicit 0 searches for a single element; null or any other id
                        // collects all matches.
                        if (optionID.HasValue && optionID == 0)
                        {
                            SearchElement(provider, DateTime.Now);
                        }
                        else
                        {
                            SearchElements(provider, DateTime.Now);
                        }
                        break;
                    }
                case VisualDesktopProvider.MSAA:
                    {
                        WindowsDesktopProviderMSAA provider = new WindowsDesktopProviderMSAA();
                        if (optionID.HasValue && optionID == 0)
                        {
                            SearchElement(provider, DateTime.Now);
                        }
                        else
                        {
                            SearchElements(provider, DateTime.Now);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Element is reset first so a value left from an earlier run cannot end the loop at once.
        /// With SearchTimeout above 0 it retries until a match or timeout, with a 200 ms pause
        /// after each attempt. A value of 0 or less makes one attempt. A miss leaves Element null;
        /// a hit is highlighted in debug.
        /// </summary>
        private void SearchElement(WindowsDesktopProvider provider, DateTime startTime)
        {
            if (SearchTimeout > 0)
            {
                Element = null;
                while (Element is null && TimeSearchIsNotOver(startTime))
                {
                    CheckPauseOrCancel();
                    Element = GetElement(provider, XPath, TimeToSearchElement);
                    WaitAfterSearch();
                }
            }
            else
            {
                Element = GetElement(provider, XPath, TimeToSearchElement);
            }
            if (Element is not null)
            {
                HighliteOnDebugAsync(Element).Wait();
            }
        }

        /// <summary>
        /// Same retry and highlight rules as the UIA3 overload, using the MSAA provider.
        /// </summary>
        private void SearchElement(WindowsDesktopProviderMSAA provider, DateTime startTime)
        {
            if (SearchTimeout > 0)
            {
                Element = null;
                while (Element is null && TimeSearchIsNotOver(startTime))
                {
                    CheckPauseOrCancel();
                    Element = GetElement(provider, XPath, TimeToSearchElement);
                    WaitAfterSearch();
                }
            }
            else
            {
                Element = GetElement(provider, XPath, TimeToSearchElement);
            }
            if (Element is not null)
            {
                HighliteOnDebugAsync(Element).Wait();
            }
        }

        /// <summary>
        /// Both a null list and an empty list count as "nothing found" and cause another attempt.
        /// When time runs out the method returns with Elements null or empty rather than throwing.
        /// </summary>
        private void SearchElements(WindowsDesktopProvider provider, DateTime startTime)
        {
            if (SearchTimeout > 0)
            {
                Elements = null;
                while (Elements is null || Elements.Count == 0)
                {
                    if (TimeSearchIsNotOver(startTime))
                    {
                        CheckPauseOrCancel();
                        Elements = GetElements(provider, XPath, TimeToSearchElement);
                        WaitAfterSearch();
                    }
                    else
                    {
                        // Time is up: the last result, null or empty, stays in Elements.
                        return;
                    }
                }
            }
            else
            {
                Elements = GetElements(provider, XPath, TimeToSearchElement);
            }
        }

        /// <summary>
        /// Same retry rules as the UIA3 overload, using the MSAA provider.
        /// </summary>
        private void SearchElements(WindowsDesktopProviderMSAA provider, DateTime startTime)
        {
            if (SearchTimeout > 0)
            {
                Elements = null;
                while (Elements is null || Elements.Count == 0)
                {
                    if (TimeSearchIsNotOver(startTime))
                    {
                        CheckPauseOrCancel();
                        Elements = GetElements(provider, XPath, TimeToSearchElement);
                        WaitAfterSearch();
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                Elements = GetElements(provider, XPath, TimeToSearchElement);
            }
        }

        private void WaitAfterSearch()
        {
            Thread.Sleep(WaitMillesondsAfterSearch);
        }

        /// <summary>
        /// The comparison is strict, so an attempt starts only while elapsed time is below
        /// SearchTimeout * DurationOfSecond. The 200 ms pause can make the total run past the
        /// timeout.
        /// </summary>
        private bool TimeSearchIsNotOver(DateTime startTime)
        {
            return (DateTime.Now - startTime).TotalMilliseconds < SearchTimeout * DurationOfSecond;
        }

        /// <summary>
        /// Provides representation at the activity runtime.
        /// </summary>
        /// <returns>String that represents current option.</returns>
        public override string GetRepresentation(int? optionID)
        {
            // Only an explicit 0 yields the single-element representation; null or any other id
            // gets the list one.
            if (optionID.HasValue && optionID == 0)
            {
                return Resources.FindDesktopElements_Option0_Representation;
            }
            else
            {
                return Resources.FindDesktopElements_Option1_Representation;
            }
        }
    }
}
