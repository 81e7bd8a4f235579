/*
 * The button sets a message box can offer, from Ok to YesNoCancel.
 */
namespace Runner.Core.MessageBox;

public enum MessageBoxButtons
{
    Ok,
    YesNo,
    OkCancel,
    YesNoCancel,
    Cancel
}
