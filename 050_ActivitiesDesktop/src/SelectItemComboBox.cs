/*
 * Selects an item in a desktop combo box, either by index (options 0 and 1) or by name (options 2
 * and 3). Options 0 and 2 find the box by XPath search; options 1 and 3 use the UIElement given in
 * Element. Execute dispatches on VisualDesktopProvider to ExecuteUIA3 or ExecuteMSAA, which follow
 * the same order: check the index, get the element, highlight it, select, then throw if selection
 * reports failure. The XPath and timeout properties re-declare base members with new so they can
 * carry options 0 and 2, and both Execute paths read these re-declared values.
 */
using System;
using Activities.Desktop.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Remote;
using Desktop.Core;

namespace Activities.Desktop
{
    [LocalizableScreenName("SelectItemComboBox_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("SelectItemComboBox_Description", typeof(Properties.Resources))]
    [Image(typeof(SelectItemComboBox), "Activities.Desktop.Icons.select_item_combo_box.svg")]
    [Tags("Windows")]
    [LocalizableOptionList(typeof(Properties.Resources), new string[] { "SelectItemComboBox_Option0", "SelectItemComboBox_Option1", "SelectItemComboBox_Option2", "SelectItemComboBox_Option3" })]
    [LocalizableOptionsDescriptions(typeof(Properties.Resources), new string[] { "SelectItemComboBox_Option0_Description", "SelectItemComboBox_Option1_Description", "SelectItemComboBox_Option2_Description", "SelectItemComboBox_Option3_Description" })]
    public class SelectItemComboBox : DesktopUISearchWithTimeOutBaseActivity, ICitrixRuntimerActivity
    {

        [LocalizableScreenName("XPathSearchBaseActivity_XPath_ScreenName", typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription("XPathSearchBaseActivity_XPath_Description", typeof(global::Desktop.Core.Properties.Resources))]
        [IsRequired(true)]
        [Options(new int[] { 0, 2 })]
        [VisualProviderConverter(typeof(WindowsVisualProviderConverter))]
        [PickerModeConverter(typeof(WindowsPickerModeConverter))]
        public new string XPath { get; set; }

        // Seconds to keep retrying the search; 0 or less means a single attempt.
        [LocalizableScreenName("XPathSearchBaseActivity_SearchTimeout_ScreenName", typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription("XPathSearchBaseActivity_SearchTimeout_Description", typeof(global::Desktop.Core.Properties.Resources))]
        [Options(new int[] { 0, 2 })]
        public new int SearchTimeout { get; set; } = 4;

        // Passed to every GetElement call as that call's own search time.
        [LocalizableScreenName("XPathSearchBaseActivity_TimeToSearchElement_ScreenName", typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription("XPathSearchBaseActivity_TimeToSearchElement_Description", typeof(global::Desktop.Core.Properties.Resources))]
        [Options(new int[] { 0, 2 })]
        public new int TimeToSearchElement { get; set; } = 30;

        // The element must match the provider type chosen by VisualDesktopProvider; otherwise the
        // as-cast in the Execute path yields null and the element-not-found error is thrown.
        [LocalizableScreenName("SelectItemComboBox_Element_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SelectItemComboBox_Element_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [Options(new int[] { 1, 3 })]
        public UIElement Element { get; set; }

        [LocalizableScreenName("RuntimerKind_ScreenName", typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription("RuntimerKind_Description", typeof(global::Desktop.Core.Properties.Resources))]
        public RuntimerKind RuntimerKind { get; set; }

        [LocalizableScreenName("SelectItemComboBox_ItemIndex_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SelectItemComboBox_ItemIndex_Description", typeof(Properties.Resources))]
        [Options(new int[] { 0, 1 })]
        [IsRequired(true)]
        public int ItemIndex { get; set; }

        [LocalizableScreenName("SelectItemComboBox_ItemName_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SelectItemComboBox_ItemName_Description", typeof(Properties.Resources))]
        [Options(new int[] { 2, 3 })]
        [IsRequired(true)]
        public string ItemName { get; set; } = string.Empty;

        public override void Execute(int? optionID)
        {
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
            // A negative index is rejected before any search, but only for the index options;
            // options 2 and 3 ignore ItemIndex.
            if (ItemIndex < 0 && (optionID == 0 || optionID == 1))
            {
                throw new ArgumentOutOfRangeException(nameof(ItemIndex),
                                    ItemIndex, Activities.Desktop.Properties.Resources.SelectItemComboBox_ItemIndex_ArgumentOutOfRangeException);
            }

            DesktopUIElementUIA3 element = null;

            if (optionID == 0 || optionID == 2)
            {
                var provider = new WindowsDesktopProvider();
                var startTime = DateTime.Now;
                if (SearchTimeout > 0)
                {
                    // Retries until an element is found or the elapsed milliseconds reach
                    // SearchTimeout scaled by DurationOfSecond. The time check happens only
                    // between attempts, so an attempt already running can end past the deadline.
                    // CheckPauseOrCancel runs before each attempt, so a pause or cancel takes
                    // effect mid-search.
                    while (element == null && DateTime.Now.Subtract(startTime).TotalMilliseconds < SearchTimeout * DurationOfSecond)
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
            else if (optionID == 1 || optionID == 3)
            {
                // A null Element, or one of the other provider's type, both give null here.
                element = Element as DesktopUIElementUIA3;
            }

            // Also reached for a null or unrecognised option ID, since no branch assigns the
            // element.
            if (element == null)
            {
                throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
            }

            // Blocks until the debug highlight finishes before the list is touched.
            HighliteOnDebugAsync(element).Wait();
            bool ok = false;
            try
            {
                ok = optionID switch
                {
                    0 or 1 => element.SelectItemInElement(ItemIndex),
                    2 or 3 => element.SelectItemInElement(ItemName),
                    _ => false,
                };
            }
            catch (System.NullReferenceException e)
            {
                // A NullReferenceException with the runtime's default message, raised in a 32-bit
                // process, is reported as a platform limitation. Any other NullReferenceException
                // is rethrown by the bare throw with its original stack intact.
                if (!Environment.Is64BitProcess && e.Message.Contains("Object reference not set to an instance of an object."))
                {
                    throw new PlatformNotSupportedException(Activities.Desktop.Properties.Resources.SelectItemComboBox_PlatformNotSupportedException);
                }
                throw;
            }

            // A false result, including from the default arm for unrecognised options, becomes an
            // InvalidOperationException.
            if (ok == false)
            {
                throw new InvalidOperationException(Activities.Desktop.Properties.Resources.SelectItemComboBox_Message_NotSelected);
            }

            // Only the element found by the option 0 search is disposed here; this method does not
            // dispose an element taken from Element.
            if (optionID == 0)
            {
                element.Dispose();
            }
        }

        
        // Same order of steps as ExecuteUIA3, but over MSAA elements and without the 32-bit
        // NullReferenceException translation.
        public void ExecuteMSAA(int? optionID)
        {
            if (ItemIndex < 0 && (optionID == 0 || optionID == 1))
            {
                throw new ArgumentOutOfRangeException(nameof(ItemIndex),
                                    ItemIndex, Activities.Desktop.Properties.Resources.SelectItemComboBox_ItemIndex_ArgumentOutOfRangeException);
            }

            DesktopUIElementMSAA element = null;

            if (optionID == 0 || optionID == 2)
            {
                var provider = new WindowsDesktopProviderMSAA();
                var startTime = DateTime.Now;

                if (SearchTimeout > 0)
                {
                    while (element == null && DateTime.Now.Subtract(startTime).TotalMilliseconds < SearchTimeout * DurationOfSecond)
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
            else if (optionID == 1 || optionID == 3)
            {
                element = Element as DesktopUIElementMSAA;
            }

            if (element == null)
            {
                throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
            }

            HighliteOnDebugAsync(element).Wait();
            var outcome = optionID switch
            {
                0 or 1 => element.SelectItemInElement(ItemIndex),
                2 or 3 => element.SelectItemInElement(ItemName),
                _ => false,
            };

            if (!outcome)
            {
                throw new InvalidOperationException(Activities.Desktop.Properties.Resources.SelectItemComboBox_Message_NotSelected);
            }

            if (optionID == 0)
            {
                element.Dispose();
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            if (optionID == 0)
            {
                return Activities.Desktop.Properties.Resources.SelectItemComboBox_Representation_Option0;
            }
            else if (optionID == 1)
            {
                return Activities.Desktop.Properties.Resources.SelectItemComboBox_Representation_Option1;
            }
            else if (optionID == 2)
            {
                return Activities.Desktop.Properties.Resources.SelectItemComboBox_Representation_Option2;
            }
            else if (optionID == 3)
            {
                return Activities.Desktop.Properties.Resources.SelectItemComboBox_Representation_Option3;
            }
            // Option IDs outside 0 to 3, including null, have no representation and throw.
            throw new System.NotImplementedException();
        }

        public override IRemoteRuntimer GetRemoteRuntimer(int? selectedOption)
        {
            // Option 0 never gets a runtimer, whatever RuntimerKind says; other options get the
            // Citrix runtimer only when RuntimerKind is Citrix.
            if (selectedOption == 0)
            {
                return null;
            }
            return RuntimerKind == RuntimerKind.Citrix ? this.GetCitrixRuntimer() : null;
        }
    }
}
