/*
 * Five kinds of parameter frame, valued from Date = 0 through TextBox = 4.
 */
namespace VALVINOR.Logic
{
    public enum ParameterFramesEnum
    {
        Date,
        CheckBox,
        Label,
        FilePath,
        TextBox
    }
}
