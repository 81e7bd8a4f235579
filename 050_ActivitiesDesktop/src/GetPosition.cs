/*
 * Reads the on-screen bounding rectangle of a desktop UI element into the Position output. With
 * option 0, the element is found by XPath through the provider chosen by VisualDesktopProvider,
 * retrying until SearchTimeout expires. With any other option, the supplied Element is used as it
 * is. Either way the element is highlighted in debug runs before GetRectangle is called, and only
 * a searched element is disposed afterwards. A missing element raises InvalidOperationException
 * and leaves Position unchanged.
 */
using System;
using System.Drawing;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using Activities.Desktop.Core;
using VisualProvider.WindowsDesktop;


namespace Activities.Desktop
{
    [LocalizableScreenName(nameof(Desktop.Properties.Resources.GetPosition_ScreenName), typeof(Desktop.Properties.Resources))]
    [LocalizableDescription(nameof(Desktop.Properties.Resources.GetPosition_Description), typeof(Desktop.Properties.Resources))]
    [LocalizableOptionList(typeof(Desktop.Properties.Resources), nameof(Desktop.Properties.Resources.GetPosition_Option0), nameof(Desktop.Properties.Resources.GetPosition_Option1))]
    [LocalizableOptionsDescriptions(typeof(Desktop.Properties.Resources), nameof(Desktop.Properties.Resources.GetPosition_Option0_Description), nameof(Desktop.Properties.Resources.GetPosition_Option1_Description))]
    [ImageAttribute(typeof(GetPosition), @"Activities.Desktop.Icons.get_position.svg")]
    [PathIndex(50, 90)]
    [Tags("Windows")]
    public class GetPosition : DesktopUISearchWithTimeOutBaseActivity
    {
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        [VisualProviderConverter(typeof(WindowsVisualProviderConverter))]
        [PickerModeConverter(typeof(WindowsPickerModeConverter))]
        [IsRequired]
        public string XPath { get; set; }

        /// <summary>
        /// Multiplied by DurationOfSecond to give the retry window in milliseconds; zero or less
        /// means one search attempt with no loop.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        [LocalizableScreenName(nameof(Desktop.Properties.Resources.GetPosition_Element_ScreenName), typeof(Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Desktop.Properties.Resources.GetPosition_Element_Description), typeof(Desktop.Properties.Resources))]
        [Options(1)]
        [IsRequired]
        public UIElement Element { get; set; }

        /// <summary>
        /// Set only after an element was obtained. It keeps its prior value when Execute throws or
        /// when the provider is neither UIA3 nor MSAA.
        /// </summary>
        [LocalizableScreenName(nameof(Desktop.Properties.Resources.GetPosition_Position_ScreenName), typeof(Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Desktop.Properties.Resources.GetPosition_Position_Description), typeof(Desktop.Properties.Resources))]
        [IsOut]
        public Rectangle Position { get; set; }
        public override void Execute(int? optionID)
        {
            // The two cases differ only in the provider class they construct; both hold the result
            // as a plain UIElement.
            switch (VisualDesktopProvider)
            {
                #region UIA3
                case VisualDesktopProvider.UIA3:
                    UIElement element = null;
                    if (optionID == 0)
                    {
                        var provider = new WindowsDesktopProvider();
                        var dtStart = DateTime.Now;
                        if (SearchTimeout > 0)
                        {
                            // Keeps searching while nothing is found and elapsed time is under the
                            // window. For example, SearchTimeout 4 with a DurationOfSecond of 1000
                            // allows attempts until 4000 ms have passed since dtStart.
                            while (element == null && (DateTime.Now - dtStart).TotalMilliseconds < SearchTimeout * DurationOfSecond)
                            {
                                // Lets pause and cancel requests interrupt the wait between
                                // attempts.
                                CheckPauseOrCancel();
                                element = GetElement(provider, XPath, TimeToSearchElement);
                            }
                        }
                        else
                        {
                            element = GetElement(provider, XPath, TimeToSearchElement);
                        }

                    }
                    else
                    {
                        // Any optionID other than 0, null included, uses the caller's element
                        // directly, with no search and no timeout.
                        element = Element;
                    }
                    if (element != null)
                    {
                        // Blocks on the highlight task, so the rectangle is read only after any
                        // debug highlight completes.
                        HighliteOnDebugAsync(element).Wait();
                        Position = element.GetRectangle();
                        // Only the element produced by the search is disposed; a supplied Element
                        // stays usable by the caller.
                        if (optionID == 0)
                        {
                            element.Dispose();
                        }
                    }
                    else
                    {
                        // Reached when the search window elapsed without a match, or when the
                        // supplied Element is null.
                        throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                    }
                    break;
                #endregion
                #region MSAA
                case VisualDesktopProvider.MSAA:
                    UIElement elementMSAA = null;

                    // Same flow as the UIA3 case, with WindowsDesktopProviderMSAA performing the
                    // search.
                    if (optionID == 0)
                    {
                        var provider = new WindowsDesktopProviderMSAA();
                        var dtStart = DateTime.Now;
                        if (SearchTimeout > 0)
                        {
                            while (elementMSAA == null && (DateTime.Now - dtStart).TotalMilliseconds < SearchTimeout * DurationOfSecond)
                            {
                                CheckPauseOrCancel();
                                elementMSAA = GetElement(provider, XPath, TimeToSearchElement);
                            }
                        }
                        else
                        {
                            elementMSAA = GetElement(provider, XPath, TimeToSearchElement);
                        }

                    }
                    else
                    {
                        elementMSAA = Element;
                    }
                    if (elementMSAA != null)
                    {
                        HighliteOnDebugAsync(elementMSAA).Wait();
                        Position = elementMSAA.GetRectangle();
                        if (optionID == 0)
                        {
                            elementMSAA.Dispose();
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                    }
                    break;
                    #endregion
            }
           
        }

        /// <summary>
        /// optionID 0 selects the XPath text; every other value, null included, selects the
        /// option-1 text.
        /// </summary>
        public override string GetRepresentation(int? optionID) =>
            optionID == 0 ? Desktop.Properties.Resources.GetPosition_Option0_Representation : Desktop.Properties.Resources.GetPosition_Option1_Representation;
    }
}
