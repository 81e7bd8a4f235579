/*
 * Declares how settings are saved and loaded asynchronously as a SettingsModel.
 */
using System.Threading.Tasks;
using Runner.Core.Models.Settings;

namespace Runner.Core.Settings;

public interface ISettings
{
    public Task WriteSettingsAsync(SettingsModel settingsModel);

    public Task<SettingsModel> ReadSettingsAsync();
}
