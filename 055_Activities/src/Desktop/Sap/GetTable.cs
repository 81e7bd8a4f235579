/*
 * Locates an SAP GUI table-like element by XPath and, depending on the option, exposes it as a
 * grid element, as a DataTable or as a table control. Every option performs the XPath search;
 * there is no input element, and Element here is an output. Execute dispatches first on the
 * runtime type of the found element (grid, table control or simple container) and then on
 * optionID. It throws when the combination is not supported. Each successful run sets exactly one
 * output property.
 */
using System;
using System.Data;
using System.Drawing;
using VALVINOR.Core.Attributes;
using Activities.SAP;
using Activities.Desktop.Core;
using Activities.SAP.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Resources = Activities.SAP.Properties.Resources;

namespace Activities.Desktop.Sap
{
    [LocalizableScreenName(nameof(Resources.Sap_GetTable_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Sap_GetTable_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.Sap_GetTable_Option0), nameof(Resources.Sap_GetTable_Option1), nameof(Resources.Sap_GetTable_Option2))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.Sap_GetTable_Option0_Description), nameof(Resources.Sap_GetTable_Option1_Description), nameof(Resources.Sap_GetTable_Option2_Description))]
    [LocalizablePath(nameof(Resources.SapActivity_Path), typeof(Resources))]
    [Image(typeof(BaseSapActivity), "Activities.SAP.Icons.sap.svg")]
    [PathIndex(270, 140)]
    public class GetTable : BaseSapActivity
    {
        public override void Execute(int? optionID)
        {
            var sapGuiProvider = new SapGuiProvider(SearchTimeout);

            UIElement element = GetElement(sapGuiProvider);

            HighliteOnDebugAsync(element).Wait();

            // Type/option rules: a grid supports option 0 (returned as Element) and option 1
            // (converted with ToDataTable). A table control supports option 1 (GetTable) and
            // option 2 (returned as GuiTableControl). A simple container supports only option 1.
            // For example, a grid with option 2 throws the grid-to-table-control message.
            if (element is SapGuiGridElement guiGridElement)
            {
                // A null optionID matches neither 0 nor 1, so it lands in the final else of
                // whichever type branch applies.
                if (optionID == 0)
                    Element = guiGridElement;
                else if (optionID == 1)
                    DataTable = guiGridElement.ToDataTable();
                else
                    throw new Exception(Resources.Exception_GuiGridToGuiTableControl);
            }
            else if (element is SapGuiTableControlElement guiTableControl)
            {
                // Option 0 needs a grid, so a table control is rejected here.
                if (optionID == 0)
                    throw new Exception(Resources.Exception_GuiVComponentToGuiGrid);
                else if (optionID == 1)
                    DataTable = guiTableControl.GetTable();
                else
                    GuiTableControl = guiTableControl;
            }
            else if (element is SapGuiSimpleContainerElement simpleContainer)
            {
                // A simple container converts only to a DataTable; options 0 and 2 both throw.
                if (optionID == 0)
                    throw new Exception(Resources.Exception_GuiVComponentToGuiGrid);
                else if (optionID == 1)
                    DataTable = simpleContainer.GetTable();
                else
                    throw new Exception(Resources.Exception_GuiGridToGuiTableControl);
            }
            else if (element is null)
            {
                // The type patterns above never match null, so a search that found nothing reaches
                // this branch.
                throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
            }
            else
            {
                // Any other non-null element type is not a supported table.
                throw new Exception(Resources.Exception_ElementIsNotTable);
            }
        }

        /// <summary>
        /// Runs the XPath search through the timeout helper and blocks on .Result. The helper gets
        /// elem != null as the acceptance test and SearchTimeout seconds as the limit, and Item2 is
        /// returned, possibly null.
        /// </summary>
        private UIElement GetElement(SapGuiProvider sapGuiProvider)
        {
            return TimeoutHelper.DoWithTimeoutAsync(() =>
                    {
                        // Gives pause and cancel a chance before each lookup the helper starts.
                        CheckPauseOrCancel();
                        return sapGuiProvider.GetElementByXPathAsync(XPath, CancellationToken);
                    }, elem => elem != null, TimeSpan.FromSeconds(SearchTimeout)).Result.Item2;
        }
        
        public override string GetRepresentation(int? optionID)
        {
            // Options 0 and 1 have their own strings; any other value, including null, uses the
            // option 2 string.
            return optionID switch
            {
                0 => Resources.Sap_GetTable_Option0_Representation,
                1 => Resources.Sap_GetTable_Option1_Representation,
                _ => Resources.Sap_GetTable_Option2_Representation,
            };
        }

        /// <summary>
        /// Carries no Options tag because every option searches by XPath; default 4 seconds.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public int SearchTimeout { get; set; } = 4;

        /// <summary>
        /// Declared with new, so it hides the inherited XPath. GetElement reads this property, and
        /// base-class code that reads its own XPath does not see values set here.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [VisualProviderConverter(typeof(SapVisualProviderConverter))]
        [IsRequired]
        public new string XPath { get; set; }

        [IsOut]
        [Options(0)]
        [LocalizableScreenName(nameof(Resources.Sap_GetTable_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Sap_GetTable_Element_Description), typeof(Resources))]
        public SapGuiGridElement Element { get; set; }

        [IsOut]
        [Options(1)]
        [LocalizableScreenName(nameof(Resources.Sap_GetTable_DataTable_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Sap_GetTable_DataTable_Description), typeof(Resources))]
        public DataTable DataTable { get; set; }

        /// <summary>
        /// Output for option 2; it shares its display name and description resources with Element.
        /// </summary>
        [IsOut]
        [Options(2)]
        [LocalizableScreenName(nameof(Resources.Sap_GetTable_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.Sap_GetTable_Element_Description), typeof(Resources))]
        public SapGuiTableControlElement GuiTableControl { get; set; }
    }
}
