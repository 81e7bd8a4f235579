using Activities.Office.Outlook.Properties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;

namespace Activities.Office.Outlook
{
    /// <summary>
    /// Base for the Outlook steps: their place in the activity tree.
    /// </summary>
    [LocalizablePath(nameof(Resources.OutlookActivityBase_Path), typeof(Resources))]
    public abstract class OutlookActivityBase : Activity
    {
    }
}
