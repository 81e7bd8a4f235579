/*
 * Base for activities that type text into a desktop element, with two options. Option 0 searches
 * by XPath, retrying until SearchTimeout runs out. Option 1 uses the recorded Element.
 * WriteTextToElement resolves the element, highlights it in debug, and types it in one of two
 * ways. Normally it uses simulated input inside an input blocker, clearing the field first if
 * asked. If IsProgrammatic is set it uses the element's direct text input. Afterwards it can
 * re-fetch the element to check that the text is present. It disposes the element only when option
 * 0 produced it.
 */
using Activities.Desktop.Core;
using Activities.Desktop.Properties;
using VALVINOR.Core.Attributes;
using System;
using VisualProvider.WindowsDesktop;

namespace Activities.Desktop
{
    /// <summary>
    /// Base class for entering text to a UI element.
    /// </summary>
    [LocalizableOptionList(typeof(global::Desktop.Core.Properties.Resources), nameof(global::Desktop.Core.Properties.Resources.EnterTextBase_Option0), nameof(global::Desktop.Core.Properties.Resources.EnterTextBase_Option1))]
    [LocalizableOptionsDescriptions(typeof(global::Desktop.Core.Properties.Resources), nameof(global::Desktop.Core.Properties.Resources.EnterTextBase_Option0_Description), nameof(global::Desktop.Core.Properties.Resources.EnterTextBase_Option1_Description))]
    public abstract class EnterTextBase : DesktopUISearchWithTimeOutBaseActivity
    {
        /// <summary>
        /// Gets or sets the timeout in seconds to search UI element.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// Gets or sets the XPath value for finding the UI element.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(0)]
        [VisualProviderConverter(typeof(WindowsVisualProviderConverter))]
        [PickerModeConverter(typeof(WindowsPickerModeConverter))]
        [IsRequired]
        public string XPath { get; set; }

        /// <summary>
        /// Gets or sets the recorded UIElement.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.EnterTextBase_Element_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.EnterTextBase_Element_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1)]
        [IsRequired]
        public UIElement Element { get; set; }

        /// <summary>
        /// Gets or sets mode of entering text.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.EnterTextBase_IsProgrammatic_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.EnterTextBase_IsProgrammatic_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public bool IsProgrammatic { get; set; }

        /// <summary>
        /// Gets a not implemented execution method.
        /// </summary>
        /// <exception cref="NotImplementedException">Not intended functionality.</exception>
        public override void Execute(int? optionID)
        {
            // Subclasses override Execute and call WriteTextToElement; calling this base version
            // throws.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Provides representation at the activity runtime.
        /// </summary>
        /// <returns>String that represents current option.</returns>
        public override string GetRepresentation(int? optionID)
        {
            // Only an explicit 0 yields the search representation; null or any other id falls to
            // option 1.
            if (optionID.HasValue && optionID == 0)
            {
                return global::Desktop.Core.Properties.Resources.EnterTextBase_Option0_Representation;
            }
            else
            {
                return global::Desktop.Core.Properties.Resources.EnterTextBase_Option1_Representation;
            }
        }

        /// <summary>
        /// Entering text to a UI element.
        /// </summary>
        /// <param name="text">Text to write to the ui element.</param>
        /// <param name="checkingValue">Checks whether the text has been typed into the element.</param>
        /// <param name="optionID">Selects how the UI element is obtained.</param>
        /// <param name="clearBefore">Clears the UI elements text value before typing.</param>
        public void WriteTextToElement(string text, int? optionID, bool clearBefore = true, bool checkingValue = false)
        {
            // Throws if the element cannot be resolved: no XPath match within the timeout for
            // option 0, or an unset Element for option 1.
            UIElement element = GetUIElement(optionID);
            if (element is null)
            {
                throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
            }
            // Blocks until the debug highlight completes, so typing starts after it.
            HighliteOnDebugAsync(element).Wait();
            if (!IsProgrammatic)
            {
                // The object returned here is disposed when typing ends, at the end of the using
                // block.
                using (BlockInputProvider.UnblockAndCreateBlocker())
                {
                    if (clearBefore)
                    {
                        // Clearing is done by typing an empty string before the real text; this
                        // only happens in the non-programmatic mode.
                        element.EnterText(string.Empty);
                    }

                    element.EnterText(text);
                }
            }
            else if (element is DesktopUIElementUIA3 desktopUIElementUIA3)
            {
                // DirectTextInput returning false means the element cannot take text directly,
                // which is turned into NotSupportedException. clearBefore has no effect on this
                // route.
                if (!desktopUIElementUIA3.DirectTextInput(text))
                {
                    throw new NotSupportedException(global::Desktop.Core.Properties.Resources.EnterTextBase_DirectTextInputNotSupported);
                }
            }
            else if (element is DesktopUIElementMSAA desktopUIElementMSAA)
            {
                if (!desktopUIElementMSAA.DirectTextInput(text))
                {
                    throw new NotSupportedException(global::Desktop.Core.Properties.Resources.EnterTextBase_DirectTextInputNotSupported);
                }
            }
            else
            {
                // Programmatic input is supported only for the UIA3 and MSAA element types.
                throw new NotSupportedException(global::Desktop.Core.Properties.Resources.EnterTextBase_DirectTextInputNotSupported);
            }
            if (checkingValue)
            {
                // The element is looked up again so the check reads its current text; with option
                // 1 this is the same recorded Element.
                UIElement elementForValueCheck = GetUIElement(optionID);
                if (elementForValueCheck is null)
                {
                    throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                }
                else if (elementForValueCheck.GetText().IndexOf(text) == -1)
                {
                    // The check is containment, not equality. Typing "123" into a field that now
                    // reads "abc123" passes, and an empty text always passes.
                    throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.EnterTextElement_CheckingValue_Exception);
                }
            }
            // Only an element found by XPath search is disposed; the recorded Element from option
            // 1 stays owned by the activity property.
            if (optionID == 0)
            {

                element.Dispose();
            }
        }

        /// <summary>
        /// Gets UI element.
        /// </summary>
        /// <param name="optionID">Part of searching algorithm selector.</param>
        /// <returns>UI element.</returns>
        private UIElement GetUIElement(int? optionID, UIElement element = null)
        {
            // Option 0 searches by XPath and option 1 returns the recorded Element. The element
            // argument seeds the result, and the retry loop runs only while it is null. With
            // SearchTimeout 4, attempts repeat with no pause between them until one succeeds or 4
            // * DurationOfSecond milliseconds pass. A SearchTimeout of 0 or less means exactly one
            // attempt.
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:
                    {
                        if (optionID.HasValue && optionID == 0)
                        {
                            WindowsDesktopProvider provider = new WindowsDesktopProvider();
                            DateTime startTime = DateTime.Now;
                            if (SearchTimeout > 0)
                            {
                                while (element is null && (DateTime.Now - startTime).TotalMilliseconds < SearchTimeout * DurationOfSecond)
                                {
                                    // Checked before each attempt so pause or cancel can interrupt
                                    // a long wait.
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
                            element = Element;
                        }

                        return element;
                    }
                // Same search rules as UIA3, using the MSAA provider.
                case VisualDesktopProvider.MSAA:
                    {
                        if (optionID.HasValue && optionID == 0)
                        {
                            WindowsDesktopProviderMSAA provider = new WindowsDesktopProviderMSAA();
                            DateTime startTime = DateTime.Now;
                            if (SearchTimeout > 0)
                            {
                                while (element is null && (DateTime.Now - startTime).TotalMilliseconds < SearchTimeout * DurationOfSecond)
                                {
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
                            element = Element;
                        }

                        return element;
                    }
                default:
                    // An unhandled provider returns the seed element, which is null by default, so
                    // the caller reports "element not found".
                    return element;
            }
        }
    }
}
