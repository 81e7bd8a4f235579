/*
 * Activity that searches SAP GUI for an element by XPath and hands it out through the Element
 * output. SearchTimeout seconds limit the search, used both for the provider and for the
 * TimeoutHelper wait. The search checks for pause or cancel before each call.
 */
using System;
using System.Drawing;
using System.Runtime.ConstrainedExecution;
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Activities.SAP;
using VALVINOR.Core.Attributes;
using Desktop.Core.Properties;

namespace Activities.Desktop.Sap
{
    using Properties = global::Activities.SAP.Properties;

    [LocalizablePath(nameof(Activities.SAP.Properties.Resources.SapActivity_Path),typeof(Activities.SAP.Properties.Resources))]
    [Image(typeof(FindElement), @"Activities.SAP.Icons.sap.svg")]
    [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.Sap_FindElement_ScreenName), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.Sap_FindElement_Description), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.SAP.Properties.Resources.Sap_FindElement_Representation), typeof(Activities.SAP.Properties.Resources))]
    [PathIndex(270, 20)]
    public class FindElement : BaseSapActivity
    {
        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.Sap_FindElement_Element_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.Sap_FindElement_Element_Description), typeof(Activities.SAP.Properties.Resources))]
        [IsOut(true)]
        public UIElement Element { get; set; }

        /// <summary>
        /// Seconds; defaults to 4, the same as the click and text activities.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(Resources))]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// optionID is ignored; the XPath search always runs.
        /// </summary>
        public override void Execute(int? optionID)
        {
            var sapGuiProvider = new SapGuiProvider(SearchTimeout);

            // The predicate asks for a non-null element, and Item2 of the helper's result carries
            // the element that was found.
            UIElement element = TimeoutHelper.DoWithTimeoutAsync(
                        () =>
                        {
                            CheckPauseOrCancel();
                            return sapGuiProvider.GetElementByXPathAsync(XPath, CancellationToken);
                        }, elem => elem != null, TimeSpan.FromSeconds(SearchTimeout)
                    )
                    .Result.Item2;

            // The element is not disposed here, because its wrapped COM object must stay alive for
            // later use through the output.
            Element = element;
        }
    }
}
