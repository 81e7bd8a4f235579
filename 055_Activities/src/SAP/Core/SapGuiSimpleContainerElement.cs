/*
 * Turns a simple container into a DataTable. Labels directly inside it that have non-empty text
 * become columns. Each nested simple container becomes one row, and its direct labels fill the
 * columns left to right. Children are visited in order, so the column labels must come before the
 * row containers.
 */
using Activities.Desktop.Core.Sap;

using sapfewse;

using System.Data;

namespace Activities.SAP.Core
{
    public class SapGuiSimpleContainerElement : SapGuiVComponentElement
    {
        private readonly GuiSimpleContainer _simpleContainer;

        public SapGuiSimpleContainerElement(GuiSimpleContainer element) : base(element)
        {
            _simpleContainer = element;
        }

        public DataTable GetTable()
        {
            DataTable dataTable = new DataTable();
            GuiComponentCollection guiComponentCollection = _simpleContainer.Children;
            // For example, the children Label "Code", Label "Desc", Container{Label "A1", Label
            // "X"} give columns Code and Desc and one row A1, X. Two labels with the same text
            // make Columns.Add throw DuplicateNameException.
            for (int i = 0; i <= guiComponentCollection.Count - 1; i++)
            {
                GuiComponent guiComponent = guiComponentCollection.Item(i);
                if (guiComponent is GuiLabel label)
                {
                    SapGuiLableElement labelElement = new SapGuiLableElement(label);
                    if (!string.IsNullOrEmpty(labelElement.Text))
                    {
                        dataTable.Columns.Add(labelElement.Text);
                    }
                }
                else if (guiComponent is GuiSimpleContainer sapContainer)
                {
                    SapGuiSimpleContainerElement simpleContainer = new SapGuiSimpleContainerElement(sapContainer);
                    DataRow dataRow = dataTable.NewRow();
                    GetRow(simpleContainer, dataRow);
                    dataTable.Rows.Add(dataRow);
                }
            }
            return dataTable;
        }

        public void GetRow(SapGuiSimpleContainerElement sapGuiSimpleContainer, DataRow dataRow)
        {
            GuiComponentCollection guiComponentCollection = sapGuiSimpleContainer.GetSapElement().Children;
            int i = 0;
            // Every label takes the next column index, even one with empty text, while non-label
            // children are skipped. A row with more labels than the table has columns makes the
            // indexer throw.
            for (int j = 0; j <= guiComponentCollection.Count - 1; j++)
            {
                GuiComponent guiComponent = guiComponentCollection.Item(j);
                if (guiComponent is GuiLabel label)
                {
                    SapGuiLableElement labelElement = new SapGuiLableElement(label);
                    dataRow[i++] = labelElement.Text;
                }
            }
        }

        private GuiSimpleContainer GetSapElement()
        {
            return _simpleContainer;
        }
    }
}
