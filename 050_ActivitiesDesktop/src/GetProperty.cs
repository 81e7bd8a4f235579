/*
 * Reads a named property of a desktop UI element as a string into PropertyValue. Option 0 locates
 * the element by XPath through the UIA3 or MSAA provider selected by VisualDesktopProvider,
 * retrying until SearchTimeout runs out; any other option uses the supplied Element. After a debug
 * highlight, the element's GetProperty result is stored, with null turned into an empty string,
 * and a searched element is then disposed. When no element is available, an
 * InvalidOperationException is thrown and PropertyValue is left untouched.
 */
using System;
using System.Reflection;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using Activities.Desktop.Core;
using VisualProvider.WindowsDesktop;


namespace Activities.Desktop
{
    [LocalizableScreenName(nameof(Desktop.Properties.Resources.GetProperty_ScreenName), typeof(Desktop.Properties.Resources))]
    [LocalizableDescription(nameof(Desktop.Properties.Resources.GetProperty_Description), typeof(Desktop.Properties.Resources))]
    [LocalizableOptionList(typeof(Desktop.Properties.Resources), nameof(Desktop.Properties.Resources.GetProperty_Option0), nameof(Desktop.Properties.Resources.GetProperty_Option1))]
    [LocalizableOptionsDescriptions(typeof(Desktop.Properties.Resources), nameof(Desktop.Properties.Resources.GetProperty_Option0_Description), nameof(Desktop.Properties.Resources.GetProperty_Option1_Description))]
    [ImageAttribute(typeof(GetProperty), @"Activities.Desktop.Icons.get_property.svg")]
    [PathIndex(50, 110)]
    [Tags("Windows")]
    public class GetProperty : DesktopUISearchWithTimeOutBaseActivity
    {
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [VisualProviderConverter(typeof(WindowsVisualProviderConverter))]
        [PickerModeConverter(typeof(WindowsPickerModeConverter))]
        [Options(0)]
        [IsRequired]
        public string XPath { get; set; }

        /// <summary>
        /// Elapsed milliseconds are compared with SearchTimeout * DurationOfSecond to end the retry
        /// loop; zero or a negative value makes a single GetElement call.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        [LocalizableScreenName(nameof(Desktop.Properties.Resources.GetProperty_Element_ScreenName), typeof(Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Desktop.Properties.Resources.GetProperty_Element_Description), typeof(Desktop.Properties.Resources))]
        [Options(1)]
        [IsRequired]
        public UIElement Element { get; set; }

        /// <summary>
        /// Passed unchanged to the element's GetProperty; how names are matched is decided by that
        /// method, not here.
        /// </summary>
        [LocalizableScreenName(nameof(Desktop.Properties.Resources.GetProperty_PropertyName_ScreenName), typeof(Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Desktop.Properties.Resources.GetProperty_PropertyName_Description), typeof(Desktop.Properties.Resources))]
        [IsRequired]
        public string PropertyName { get; set; }

        /// <summary>
        /// Never null after a successful run, because a null lookup result is replaced by
        /// string.Empty.
        /// </summary>
        [LocalizableScreenName(nameof(Desktop.Properties.Resources.GetProperty_PropertyValue_ScreenName), typeof(Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Desktop.Properties.Resources.GetProperty_PropertyValue_Description), typeof(Desktop.Properties.Resources))]
        [IsOut]
        public string PropertyValue { get; set; }
        public override void Execute(int? optionID)
        {
            // Provider values other than UIA3 and MSAA match no case, so nothing is read and no
            // exception is raised.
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
                            // With the default SearchTimeout of 4 and a DurationOfSecond of 1000,
                            // this loop keeps trying until an element is returned or 4000 ms have
                            // passed.
                            while (element == null && (DateTime.Now - dtStart).TotalMilliseconds < SearchTimeout * DurationOfSecond)
                            {
                                // Runs before each attempt, so a pause or cancel request can stop
                                // a long wait between searches.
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
                        // Any optionID other than 0, null included, takes the supplied Element
                        // without searching or waiting.
                        element = Element;
                    }
                    if (element != null)
                    {
                        HighliteOnDebugAsync(element).Wait();
                        // A null from GetProperty becomes an empty string, so a missing property
                        // and an empty one look the same to later steps.
                        PropertyValue = element.GetProperty(PropertyName) ?? string.Empty;
                        // Disposal is limited to the searched element; the caller's Element
                        // remains theirs to use again.
                        if (optionID == 0)
                        {
                            element.Dispose();
                        }
                    }
                    else
                    {
                        // Thrown when the search found nothing within the window or when no
                        // Element was supplied.
                        throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                    }
                    break;
                #endregion
                #region MSAA
                case VisualDesktopProvider.MSAA:
                    UIElement elementMSAA = null;
                    // Same steps as the UIA3 case; only the search through
                    // WindowsDesktopProviderMSAA differs.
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
                        // Applies the same null-to-empty rule as the UIA3 case.
                        PropertyValue = elementMSAA.GetProperty(PropertyName) ?? string.Empty;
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
        /// optionID 0 gives the XPath text; all other values, null included, give the option-1
        /// text.
        /// </summary>
        public override string GetRepresentation(int? optionID) =>
            optionID == 0 ? Desktop.Properties.Resources.GetProperty_Option0_Representation : Desktop.Properties.Resources.GetProperty_Option1_Representation;
    }
}
