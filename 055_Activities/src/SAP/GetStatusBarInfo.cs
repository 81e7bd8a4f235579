/*
 * Reads the message shown in a SAP status bar into output properties. Option 0 finds the status
 * bar by XPath within SearchTimeout seconds, and option 1 uses the supplied Element. The element
 * must be a SapGuiStatusBarElement, otherwise Execute throws. On success it copies the message
 * type, text, id, number and message data into the five IsOut properties. No argument check runs
 * before the search, so a null Element under option 1 ends at the not-found error.
 */
using System;
using System.Collections.Generic;
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Activities.SAP.Core;
using VALVINOR.Core.Attributes;
using Desktop.Core.Properties;

namespace Activities.SAP
{
    [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_ScreenName), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_Description), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableOptionList(typeof(Properties.Resources), "GetStatusBarInfo_Option0", "GetStatusBarInfo_Option1")]
    [LocalizableOptionsDescriptions(typeof(Properties.Resources), "GetStatusBarInfo_Option0_Description", "GetStatusBarInfo_Option1_Description")]
    [Deprecated]
    [PathIndex(270, 150)]
    public class GetStatusBarInfo : BaseSapActivity
    {
        #region Properties

        /// <summary>
        /// Read only when optionID is not 0. A null value is reported as element not found.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_Element_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_Element_Description), typeof(Activities.SAP.Properties.Resources))]
        [Options((int)GetStatusBarInfo_SelectOption.Second)]
        [IsRequired]
        public UIElement Element { get; set; }
        
        /// <summary>
        /// Like the other IsOut properties, it is written only after the element passes the
        /// status-bar type check. If Execute throws, it keeps its earlier value.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_MessageType_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_MessageType_Description), typeof(Activities.SAP.Properties.Resources))]
        [IsOut(true, false)]
        public string MessageType { get; set; }

        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_MessageText_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_MessageText_Description), typeof(Activities.SAP.Properties.Resources))]
        [IsOut(true, false)]
        public string MessageText { get; set; }
        
        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_MessageId_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_MessageId_Description), typeof(Activities.SAP.Properties.Resources))]
        [IsOut(true, false)]
        public string MessageId { get; set; }
        
        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_MessageNumber_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_MessageNumber_Description), typeof(Activities.SAP.Properties.Resources))]
        [IsOut(true, false)]
        public string MessageNumber { get; set; }
        
        /// <summary>
        /// Holds the sequence returned by the element's GetMessageData, assigned as is.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_MessageData_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.GetStatusBarInfo_MessageDatastopsap_Description), typeof(Activities.SAP.Properties.Resources))]
        [IsOut(true, false)]
        public IEnumerable<string> MessageData { get; set; }
        
        /// <summary>
        /// Declared on this class, since it derives from BaseSapActivity and not from
        /// ClickToolBarButton. The value is in seconds and sets both the provider's timeout and the
        /// search window.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public int SearchTimeout { get; set; } = 4;
        #endregion

        public override void Execute(int? optionID)
        {
            // Created before the option is checked. It is used only inside the search lambda for
            // option 0.
            SapGuiProvider guiProvider = new SapGuiProvider(SearchTimeout);

            UIElement element;
            if (optionID == 0)
            {
                // CheckPauseOrCancel runs before each attempt. The search repeats until it returns
                // a non-null element or SearchTimeout seconds pass, and .Result blocks until the
                // helper finishes.
                element = TimeoutHelper
                    .DoWithTimeoutAsync(() => { CheckPauseOrCancel(); return guiProvider.GetElementByXPathAsync(XPath, CancellationToken); },
                        elem => elem != null, TimeSpan.FromSeconds(SearchTimeout)).Result.Item2;
            }
            else
            {                
                element = Element;
            }
            
            // For option 1 this is the only null check on Element, because no validation runs
            // first.
            if (element == null)
                throw new Exception(Resources.Message_ElementNotFound);
    
            // The pattern tests the type and casts in one step. Any other element type, a toolbar
            // for instance, goes to the error below.
            if (element is SapGuiStatusBarElement sapStatusBarElement)
            {
                // The five outputs are assigned in sequence. If a getter throws partway, the
                // properties already set keep their new values.
                MessageType = sapStatusBarElement.MessageType;
                MessageText = sapStatusBarElement.Text;
                MessageId = sapStatusBarElement.MessageId;
                MessageNumber = sapStatusBarElement.MessageNumber;
                MessageData = sapStatusBarElement.GetMessageData();
            }
            else
            {
                throw new Exception(Activities.SAP.Properties.Resources.GetStatusBarInfo_Error_NotSapGuiStatusBarElement);
            }
        }
        
        /// <summary>
        /// Option 0 maps to the first text, and any other value, null included, to the second.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            return optionID switch
            {
                0 => Activities.SAP.Properties.Resources.GetStatusBarInfo_Representation_Option0,
                _ => Activities.SAP.Properties.Resources.GetStatusBarInfo_Representation_Option1
            };
        }
    }
}
