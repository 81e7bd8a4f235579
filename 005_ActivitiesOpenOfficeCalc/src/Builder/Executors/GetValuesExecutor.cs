using System.Xml;
using System.Xml.Linq;
using Activities.OpenOffice.Calc.Builder.Executors.Methods;
using Activities.OpenOffice.Calc.Builder.Types;

namespace Activities.OpenOffice.Calc.Builder.Executors;

/// <summary>
/// Sheet values executor implementation.
/// </summary>
internal class GetValuesExecutor : IQueryExecutor
{
    /// <summary>
    /// Utilized sheetname.
    /// </summary>
    private string? _sheetName;

    /// <summary>
    /// Initializes a new instance of the <see cref="GetValuesExecutor"/> class.
    /// Execute queries and get values from table.
    /// </summary>
    /// <param name="sheetName">Sheet name to execute to.</param>
    public GetValuesExecutor(string sheetName)
    {
        _sheetName = sheetName;
    }

    /// <summary>
    /// Execute queries and get values.
    /// </summary>
    /// <param name="node">XNode to utilize node to.</param>
    /// <returns>Cell list.</returns>
    public List<CalcCell> Execute(XNode node)
    {
        XmlNamespaceManager manager = node.InitializeXmlNamespaceManager();
        List<CalcCell> result = new List<CalcCell>();

        if (!string.IsNullOrEmpty(_sheetName))
        {
            foreach (XElement tableNode in node.GetTableNodes(manager))
            {
                // The sheet is matched by its name attribute, whatever the namespace, and the
                // comparison is case-sensitive.
                if (string.Equals(tableNode.Attributes()
                                       .Where(x => x.Name.LocalName == "name")
                                       .FirstOrDefault()?.Value, _sheetName))
                {
                    // Cells from every table with a matching name are added, so duplicate sheet
                    // names would merge their cells into one list.
                    result.AddRange(tableNode.GetSheet());
                }
            }
        }
        else
        {
            // With no sheet name, cells from all sheets go into one list, where their row and
            // column indexes can repeat across sheets.
            foreach (XElement tableNode in node.GetTableNodes(manager))
            {
                result.AddRange(tableNode.GetSheet());
            }
        }

        return result;
    }
}
