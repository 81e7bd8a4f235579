using Activities.Desktop.Core.Java;
using VALVINOR.Core.Attributes;

namespace Activities.Desktop
{
    /// <summary>
    /// A desktop activity that finds its element by an XPath picked with the Java provider.
    /// </summary>
    public abstract class UIBaseActivity : DesktopUIBaseActivity
    {
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [VisualProvider(typeof(JavaProvider))]
        [Options(0)]
        [IsRequired(true)]
        public string XPath { get; set; }
    }
}
