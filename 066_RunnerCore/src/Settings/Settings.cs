/*
 * Stores a SettingsModel as JSON in a fixed file under the runner folder, using an injectable
 * IFileSystem; the parameterless constructor uses the real disk. A static semaphore shared by all
 * instances makes file reads and writes take turns. Reading falls back to a default SettingsModel
 * when the file is missing or unreadable.
 */
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Runner.Core.Contacts.Paths;
using Runner.Core.Models.Settings;

namespace Runner.Core.Settings;

public class Settings : ISettings
{
    private static readonly string FileName = "RunnerSettings.json";
    private string _pathToFileSettings => Path.Combine(PathBuilder.DefalutRunnerFolderPath, FileName);
    /// <summary>
    /// Because the semaphore is static, every instance in the process shares one lock over the same
    /// file.
    /// </summary>
    private static readonly SemaphoreSlim Locker = new SemaphoreSlim(1, 1);
    public IFileSystem FileSystem { get; }

    public Settings(IFileSystem fileSystem)
    {
        FileSystem = fileSystem;
    }

    public Settings() : this(new FileSystem()) { }

    public async Task WriteSettingsAsync(SettingsModel settingsModel)
    {
        var json = JsonConvert.SerializeObject(settingsModel);

        await Locker.WaitAsync();
        // Creates the folder first, since WriteAllTextAsync fails when the directory does not
        // exist.
        FileSystem.Directory.CreateDirectory(FileSystem.Path.GetDirectoryName(_pathToFileSettings)!);
        await FileSystem.File.WriteAllTextAsync(_pathToFileSettings, json);
        Locker.Release();
    }

    public async Task<SettingsModel> ReadSettingsAsync()
    {
        SettingsModel result;
        if (FileSystem.File.Exists(_pathToFileSettings)) 
        {
            await Locker.WaitAsync();
            var json = FileSystem.File.ReadAllText(_pathToFileSettings);
            Locker.Release();

            try
            {
                // Unparseable JSON and a literal null both give a default model instead of an
                // exception.
                return JsonConvert.DeserializeObject<SettingsModel>(json) ?? new SettingsModel();
            }
            catch
            {
                return new SettingsModel();
            }
        }
        else
        {
            result = new SettingsModel();
        }
        return result;
    }
}
