using System.Xml.Linq;
using Activities.OpenOffice.Calc.Builder.Types;

namespace Activities.OpenOffice.Calc.Builder.Executors.Methods;

/// <summary>
/// A query run against the content part of a spreadsheet.
/// </summary>
public interface IQueryExecutor
{
    /// <summary>
    /// Runs the query on the given node of the content part.
    /// </summary>
    /// <param name="node">Root node of the content part.</param>
    /// <returns>Cells found.</returns>
    List<CalcCell> Execute(XNode node);
}
