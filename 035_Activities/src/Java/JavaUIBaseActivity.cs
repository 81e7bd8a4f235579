using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.Desktop.Core.Java;
using Activities.Desktop.Java.Enums;
using pc = Activities.Java.Properties.Resources;


namespace Activities.Java
{
    /// <summary>
    /// Common base for the Java activities; it adds only designer metadata.
    /// </summary>
    [LocalizableScreenName(nameof(pc.IJavaUIBaseActivity_ScreenName), typeof(pc))]
    [LocalizableDescription(nameof(pc.IJavaUIBaseActivity_Description), typeof(pc))]
    [PathIndex(200, 30)]
    public abstract class JavaUIBaseActivity : Activities.Desktop.UIBaseActivity
    {
    }
}
