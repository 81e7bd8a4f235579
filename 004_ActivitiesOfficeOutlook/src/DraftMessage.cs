using Activities.Office.Outlook.Properties;
using VALVINOR.Core.Attributes;

namespace Activities.Office.Outlook
{
    /// <summary>
    /// Base for steps that make a message: CreateDraft saves it to Drafts instead of sending it.
    /// </summary>
    public abstract class DraftMessage : OutlookActivityBase
    {
        [LocalizableScreenName(nameof(Resources.DraftMessage_CreateDraft_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.DraftMessage_CreateDraft_Description), typeof(Resources))]
        public bool CreateDraft { get; set; }
    }
}
