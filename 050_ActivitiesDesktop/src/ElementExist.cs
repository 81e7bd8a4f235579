/*
 * Sets Result to whether an XPath finds a desktop element, using either the UIA3 or the MSAA
 * provider. The base class's GetElement does a single lookup bounded by TimeToSearchElement, and a
 * found element is highlighted in debug. Any exception other than PropertyNotSupportedException is
 * swallowed and reported as false.
 */
using Activities.Desktop.Core;
using Activities.Desktop.Properties;
using VALVINOR.Core.Attributes;
using FlaUI.Core.Exceptions;
using System;
using VisualProvider.WindowsDesktop;

namespace Activities.Desktop
{
    /// <summary>
    /// Activity for cheking if an element exists.
    /// </summary>
    [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.ElementExist_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.Desktop.Properties.Resources.ElementExist_Representation), typeof(Activities.Desktop.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.ElementExist_Description), typeof(Activities.Desktop.Properties.Resources))]
    [Image(typeof(ElementExist), "Activities.Desktop.Icons.element_exist.svg")]
    [PathIndex(50, 40)]
    [Tags(Constants.Tags.Windows)]
    public class ElementExist : DesktopUISearchWithTimeOutBaseActivity
    {
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.ElementExist_Result_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.ElementExist_Result_Description), typeof(Activities.Desktop.Properties.Resources))]
        [IsOut]
        public bool Result { get; set; }

        /// <summary>
        /// Performs check if element exists.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // A provider other than UIA3 or MSAA leaves Result at whatever value it already held.
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:
                    try
                    {
                        WindowsDesktopProvider provider = new WindowsDesktopProvider();
                        // A null return means no match within the search time.
                        Core.DesktopUIElementUIA3 element = GetElement(provider, XPath, TimeToSearchElement);
                        Result = element is not null;
                        if (Result)
                        {
                            // Wait blocks until the highlight ends; an exception from it lands in
                            // the catch below and turns Result back to false even though the
                            // element was found.
                            HighliteOnDebugAsync(element).Wait();
                        }
                    }
                    catch (PropertyNotSupportedException)
                    {
                        // Rethrown so that an unsupported property stops the run instead of being
                        // read as "element absent".
                        throw;
                    }
                    catch (Exception)
                    {
                        // Timeouts, bad XPath and provider errors all count as "does not exist".
                        Result = false;
                    }
                    break;
                case VisualDesktopProvider.MSAA:
                    // Same flow as the UIA3 branch, using the MSAA provider and element type.
                    try
                    {
                        WindowsDesktopProviderMSAA provider = new WindowsDesktopProviderMSAA();
                        Core.DesktopUIElementMSAA element = GetElement(provider, XPath, TimeToSearchElement);
                        Result = element is not null;
                        if (Result)
                        {
                            HighliteOnDebugAsync(element).Wait();
                        }
                    }
                    catch (PropertyNotSupportedException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        Result = false;
                    }
                    break;
            }
        }
    }
}
