using System.Xml.Linq;

namespace Activities.OpenOffice.Calc.Builder.Types;

/// <summary>
/// Build object to send from activity and select.
/// </summary>
public class CalcDocument
{
    /// <summary>
    /// Gets or sets document to save.
    /// </summary>
    public XDocument? Document { get; set; }

    /// <summary>
    /// Gets or sets path of file.
    /// </summary>
    public string? FilePath { get; set; }
}
