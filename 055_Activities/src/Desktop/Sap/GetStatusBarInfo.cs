/*
 * Reads the message shown in a SAP GUI status bar into five output properties. Execute finds the
 * element by an XPath search under option 0, or takes the Element property otherwise, highlights
 * it, and then requires it to be a SapGuiStatusBarElement. The type, text, ID, number and data are
 * all copied from that one element in a single step. Any other element type throws, and the
 * outputs are left unchanged.
 */
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Activities.SAP;
using Activities.SAP.Core;
using Activities.SAP.Properties;
using VALVINOR.Core.Attributes;
using System;
using System.Collections.Generic;

namespace Activities.Desktop.SAP
{
    [LocalizableScreenName("GetStatusBarInfo_ScreenName", typeof(Resources))]
    [LocalizableDescription("GetStatusBarInfo_Description", typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), "GetStatusBarInfo_Option0", "GetStatusBarInfo_Option1")]
    [LocalizableOptionsDescriptions(typeof(Resources), "GetStatusBarInfo_Option0_Description", "GetStatusBarInfo_Option1_Description")]
    [PathIndex(270, 150)]
    public class GetStatusBarInfo : BaseSapActivity
    {
        [LocalizableScreenName("GetStatusBarInfo_Element_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetStatusBarInfo_Element_Description", typeof(Resources))]
        [Options(1)]
        [IsRequired(true)]
        public Desktop.Core.UIElement Element { get; set; }

        /// <summary>
        /// Given in seconds, with a default of 4. The value is passed both to the SapGuiProvider
        /// and as the time limit for the search.
        /// </summary>
        [LocalizableScreenName("XPathSearchBaseActivity_SearchTimeout_ScreenName", typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription("XPathSearchBaseActivity_SearchTimeout_Description", typeof(global::Desktop.Core.Properties.Resources))]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// MessageType through MessageData are written only by Execute, and only after the element
        /// passes the status-bar type check.
        /// </summary>
        [LocalizableScreenName("GetStatusBarInfo_MessageType_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetStatusBarInfo_MessageType_Description", typeof(Resources))]
        [IsOut(true, false)]
        public string MessageType { get; set; }

        [LocalizableScreenName("GetStatusBarInfo_MessageText_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetStatusBarInfo_MessageText_Description", typeof(Resources))]
        [IsOut(true, false)]
        public string MessageText { get; set; }

        [LocalizableScreenName("GetStatusBarInfo_MessageId_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetStatusBarInfo_MessageId_Description", typeof(Resources))]
        [IsOut(true, false)]
        public string MessageId { get; set; }

        [LocalizableScreenName("GetStatusBarInfo_MessageNumber_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetStatusBarInfo_MessageNumber_Description", typeof(Resources))]
        [IsOut(true, false)]
        public string MessageNumber { get; set; }

        [LocalizableScreenName("GetStatusBarInfo_MessageData_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetStatusBarInfo_MessageDatastopsap_Description", typeof(Resources))]
        [IsOut(true, false)]
        public IEnumerable<string> MessageData { get; set; }

        public override void Execute(int? optionID)
        {
            SapGuiProvider sapGuiProvider = new SapGuiProvider(SearchTimeout);
            Desktop.Core.UIElement element;
            // Option 0 searches by XPath. The delegate checks for pause or cancel before each
            // search call, a non-null element counts as success, and Item2 of the blocking Result
            // is the element found.
            if (optionID.HasValue && optionID == 0)
            {
                element = TimeoutHelper.DoWithTimeoutAsync(
                    () =>
                    {
                        CheckPauseOrCancel();
                        return sapGuiProvider.GetElementByXPathAsync(XPath, CancellationToken);
                    },
                    elem => elem != null,
                    TimeSpan.FromSeconds(SearchTimeout)).Result.Item2;
            }
            else
            {
                element = Element;
            }

            // Null here means either the search found nothing within SearchTimeout seconds or
            // Element was not set.
            if (element == null)
            {
                throw new System.Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
            }

            HighliteOnDebugAsync(element).Wait();

            if (element is SapGuiStatusBarElement sapGuiStatusBarElement)
            {
                MessageType = sapGuiStatusBarElement.MessageType;
                // MessageText is taken from the element's Text property.
                MessageText = sapGuiStatusBarElement.Text;
                MessageId = sapGuiStatusBarElement.MessageId;
                MessageNumber = sapGuiStatusBarElement.MessageNumber;
                // MessageData holds the sequence returned by GetMessageData, stored as it is.
                MessageData = sapGuiStatusBarElement.GetMessageData();
            }
            else
            {
                throw new Exception(Resources.GetStatusBarInfo_Error_NotSapGuiStatusBarElement);
            }
        }

        /// <summary>
        /// Option 0 gives the XPath representation; any other value, including null, gives the
        /// other one.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            return optionID == 0 ? Resources.GetStatusBarInfo_Representation_Option0 : Resources.GetStatusBarInfo_Representation_Option1;
        }
    }
}
