using Runner.Core.Settings;

namespace Runner.Core.Models.Settings
{
    /// <summary>
    /// The Runner's user settings, stored as JSON by Settings.
    /// </summary>
    public class SettingsModel
    {
        public Language Language { get; set; } = Language.English;
        public Theme Theme { get; set; } = Theme.White;
        public ExistingProjectActionType ExistingProjectActionType { get; set; } = ExistingProjectActionType.Error;
        public int MessagesPortion { get; set; } = 50;
        public bool RemoveSelectOrderHistory { get; set; }
    }

    /// <summary>
    /// What the settings window shows: the settings and read-only facts such as the licence state.
    /// </summary>
    public class AllSettingsWindowData
    {
        public SettingsModel SettingsModel { get; set; }
        public DisplayedData DisplayedData { get; set; }
    }

    public class DisplayedData
    {
        public bool HaveLicense { get; set; }
    }
}
