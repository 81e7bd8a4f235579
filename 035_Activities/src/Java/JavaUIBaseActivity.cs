/*
 * Declares an abstract Java activity base that adds nothing to Activities.Desktop.UIBaseActivity,
 * so Java activities such as ClickElement share its members under the Java screen name and
 * description.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.Desktop.Core.Java;
using Activities.Desktop.Java.Enums;
using JavaResources = Activities.Java.Properties.Resources;


namespace Activities.Java
{
    [LocalizableScreenName(nameof(JavaResources.IJavaUIBaseActivity_ScreenName), typeof(JavaResources))]
    [LocalizableDescription(nameof(JavaResources.IJavaUIBaseActivity_Description), typeof(JavaResources))]
    [PathIndex(200, 30)]
    public abstract class JavaUIBaseActivity : Activities.Desktop.UIBaseActivity
    {
    }
}
