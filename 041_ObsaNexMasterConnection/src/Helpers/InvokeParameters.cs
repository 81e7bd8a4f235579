/*
 * One queued hub call: the method name and its arguments, which default to empty values rather
 * than null.
 */
namespace ObsaNex.MasterConnection.Helpers;

public sealed class InvokeParameters
{
    public string Name { get; set; } = "";
    public object[] Parameters { get; set; } = Array.Empty<object>();
}
