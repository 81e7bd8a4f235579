/*
 * A plain bag for one parameter: name, value and data type as strings, which start as null despite
 * null!, plus an optional integer id.
 */
namespace ObsaNex.MasterConnection.Common;

public class ComplexTaskParameters
{
    public string Name { get; set; } = null!;
    public string Value { get; set; } = null!;
    public string DataType { get; set; } = null!;
    public int? DelayLoadedDataId { get; set; }
}
