/*
 * Activity that writes Text into a SAP GUI element. The element is either found by XPath within
 * SearchTimeout seconds (option 0) or supplied in Element (option 1). It is highlighted in debug
 * and receives the text, and it is disposed afterwards only when it was found by the search.
 */
using System;
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Activities.SAP;
using VALVINOR.Core.Attributes;
using Desktop.Core.Properties;

namespace Activities.Desktop.Sap
{
    using Properties = global::Activities.SAP.Properties;

    [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.Sap_EnterTextElement_ScreenName), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.Sap_EnterTextElement_Description), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableOptionList(typeof(Activities.SAP.Properties.Resources), nameof(Activities.SAP.Properties.Resources.Sap_EnterTextElement_Option0), nameof(Activities.SAP.Properties.Resources.Sap_EnterTextElement_Option1))]
    [LocalizableOptionsDescriptions(typeof(Activities.SAP.Properties.Resources), nameof(Activities.SAP.Properties.Resources.Sap_EnterTextElement_Option0_Description), nameof(Activities.SAP.Properties.Resources.Sap_EnterTextElement_Option1_Description))]
    [PathIndex(270, 90)]
    [Tags("Input", "Keyboard")]
    public class EnterTextElement : BaseSapActivity
    {
        /// <summary>
        /// Defaults to an empty string, so an unset Text passes an empty string to EnterText.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.EnterTextElement_Text_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.EnterTextElement_Text_Description), typeof(Resources))]
        public string Text { get; set; } = "";

        [LocalizableScreenName(nameof(Resources.EnterTextElement_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.EnterTextElement_Element_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired(true)]
        public UIElement Element { get; set; }

        [LocalizableScreenName(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        public override void Execute(int? optionID)
        {
            var sapGuiProvider = new SapGuiProvider(SearchTimeout);

            // Same lookup as the click activity: option 0 runs the XPath search under
            // TimeoutHelper, calling CheckPauseOrCancel before each search, and takes the found
            // element from Item2. Other options use Element.
            UIElement element = optionID == 0
                ? TimeoutHelper.DoWithTimeoutAsync(
                        () =>
                        {
                            CheckPauseOrCancel();                            
                            return sapGuiProvider.GetElementByXPathAsync(XPath, CancellationToken );
                        }, elem => elem != null, TimeSpan.FromSeconds(SearchTimeout)
                    )
                    .Result.Item2
                : Element;

            // A missing element fails the activity with a plain Exception carrying the not-found
            // message.
            if (element == null)
            {
                throw new Exception(Resources.Message_ElementNotFound);
            }

            HighliteOnDebugAsync(element).Wait();

            // For SAP component elements, this sets the component's Text property directly,
            // replacing the previous content instead of typing keys.
            element.EnterText(Text);

            // A supplied Element belongs to the caller, so only a searched element is disposed,
            // which releases its COM object.
            if (optionID == 0)
            {
                element.Dispose();
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            if (optionID == 0)
                return Activities.SAP.Properties.Resources.Sap_EnterTextElement_Option0_Representation;

            return Activities.SAP.Properties.Resources.Sap_EnterTextElement_Option1_Representation;
        }
    }
}
