/*
 * Holds the user's interface language and saves or loads it as indented JSON in one fixed settings
 * file under the local application data folder. The default language comes from the current UI
 * culture and is computed once, when the type is first used. TryLoad deserializes through the JSON
 * constructor, which creates its own file system, and then swaps in the caller's file system.
 * SaveAsync writes the whole object over that file.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Abstractions;
using System.Text.Json;
using System.Text.Json.Serialization;
using VALVINOR.Enums;

namespace MiraLia.Settings;

public sealed class ConverterApplicationSettings : IConverterApplicationSettings
{
    /// <summary>
    /// This is fixed for the process lifetime, so changing the UI culture later does not change the
    /// default.
    /// </summary>
    private static readonly Language _defaultLanguage;

    private static readonly string _jsonConfigurationFilePath;

    static ConverterApplicationSettings()
    {
        _defaultLanguage = GetDefaultLanguage();
        _jsonConfigurationFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "EVVIVIO",
            "EVVIVIO Converter",
            "settings.json");
    }

    private IFileSystem _fileSystem;

    private Language _language;

    [JsonConstructor]
    public ConverterApplicationSettings()
        : this(new FileSystem())
    {
    }

    /// <summary>
    /// Every new instance starts at the culture-derived default until Language is set or JSON
    /// overrides it.
    /// </summary>
    public ConverterApplicationSettings(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
        _language = _defaultLanguage;
    }

    public Language Language
    {
        get => _language;
        set => EnumHelper.SetValueOrDefault(ref _language, value, _defaultLanguage);
    }

    public async Task SaveAsync(CancellationToken cancellationToken = default)
    {
        var options = new JsonSerializerOptions
        {
            WriteIndented = true
        };

        var directory = _fileSystem.Path.GetDirectoryName(_jsonConfigurationFilePath);
        // Missing parent folders are created too, so the first save works even when nothing exists
        // yet.
        _fileSystem.Directory.CreateDirectory(directory);

        // Create truncates an existing file, so each save replaces the whole content.
        using var fileStream = _fileSystem.File.Create(_jsonConfigurationFilePath);

        await JsonSerializer
                      .SerializeAsync(fileStream, this, options, cancellationToken);
    }

    public static bool TryLoad(IFileSystem fileSystem, [NotNullWhen(true)] out ConverterApplicationSettings? settings)
    {
        ArgumentNullException.ThrowIfNull(fileSystem);

        // Any failure, such as a missing file or malformed JSON, becomes a false return instead of
        // an exception.
        try
        {
            using var fileStream = fileSystem.File.OpenRead(_jsonConfigurationFilePath);

            settings = JsonSerializer.Deserialize<ConverterApplicationSettings>(fileStream);
        }
        catch (Exception)
        {
            settings = null;
            return false;
        }

        // The deserialized object holds the FileSystem made by the parameterless constructor, so
        // later saves would bypass the caller's file system without this.
        settings._fileSystem = fileSystem;
        return true;
    }

    /// <summary>
    /// A culture such as pt-BR (1046) matches directly. ru-RU (1049) is not a member, so the loop
    /// climbs to neutral ru, whose LCID 25 is Russian. The invariant culture matches nothing and
    /// ends at English.
    /// </summary>
    private static Language GetDefaultLanguage()
    {
        var currentCulture = CultureInfo.CurrentUICulture;

        if (LanguageFromCulture(currentCulture) is { } language)
        {
            return language;
        }

        // Walks up parents until a neutral culture or the invariant culture is reached, turning a
        // regional culture into its bare language.
        while (!currentCulture.IsNeutralCulture && currentCulture.Name.Length > 0)
        {
            currentCulture = currentCulture.Parent;
        }
        
        // Spanish is kept under the identifier of es-ES_tradnl alone, so every other Spanish
        // culture is matched by its neutral culture.
        return LanguageFromCulture(currentCulture)
               ?? (currentCulture.Name == "es" ? Language.Espanol : Language.English);

        static Language? LanguageFromCulture(CultureInfo cultureInfo)
        {
            // The LCID is cast straight to the enum. Enum.IsDefined then rejects any value that is
            // not a named member.
            var language = (Language) cultureInfo.LCID;

            return Enum.IsDefined(language)
                       ? language
                       : null;
        }
    }
}
