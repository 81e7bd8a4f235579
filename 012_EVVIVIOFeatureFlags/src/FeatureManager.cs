using System.Reflection;
using System.Text;
using System.Text.Json;
using EVVIVIO.FeatureFlags.Files;

namespace EVVIVIO.FeatureFlags;

/// <summary>
/// Feature flag manager
/// </summary>
/// <typeparam name="T">Expected that represents the feature flag</typeparam>
public class FeatureManager<T> : IFeatureManager<T> where T : struct, Enum
{
    protected readonly ITextReader textReader;

    protected string[] flagsFilenames;

    public static T[] AllowedFlags { get; } = Enum.GetValues<T>();

    protected readonly Dictionary<T, bool> allFeatureFlags;

    public Assembly LaunchedAssembly { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="FeatureManager{T}"/> class.
    /// </summary>
    /// <param name="flagsFilenames">The filenames of the feature flags.</param>
    /// <param name="fileSystem">The file system interface. If not provided, the default file system implementation will be used.</param>
    /// <param name="launchedAssembly">The launched assembly. If not provided, the entry assembly should be used.</param>
    /// <exception cref="ArgumentNullException">Thrown when flagsFilenames is null.</exception>
    /// <exception cref="ArgumentException">Thrown when launched assembly cannot be determined.</exception>
    public FeatureManager(string[] flagsFilenames, ITextReader? fileSystem = null, Assembly? launchedAssembly = null)
    {
        ArgumentNullException.ThrowIfNull(flagsFilenames);

        textReader = fileSystem ?? new FileTextReader();

        this.flagsFilenames = flagsFilenames;
        allFeatureFlags = new(AllowedFlags.Length);

        LaunchedAssembly = launchedAssembly ?? Assembly.GetEntryAssembly() ??
            throw new ArgumentException("You should set launched assembly manually", nameof(launchedAssembly));
    }

    /// <summary>
    /// Loads the feature flags from the flag files.
    /// </summary>
    public virtual void LoadFlags()
    {
        allFeatureFlags.Clear();

        // Load feature flags only in case, if there is at least one existed file (checked on disk for the default reader)
        if (flagsFilenames.Length == 0 || (textReader is FileTextReader && !Array.Exists(flagsFilenames, File.Exists)))
        {
            FillOtherFlagsAs(false);
            return;
        }

        var options = new JsonSerializerOptions
        {
            AllowTrailingCommas = true,
        };

        // Files are merged left to right, so a later file overrides earlier ones by property name;
        // empty texts are skipped, and malformed JSON throws JsonException.
        var jsonPropertiesCollection = flagsFilenames
                .Select(fn => textReader.ReadAllText(fn, Encoding.UTF8))
                .Where(jsonString => jsonString != string.Empty)
                .Select(jsonString => JsonSerializer.Deserialize<JsonElement>(jsonString, options).EnumerateObject().Cast<JsonProperty>())
                .Aggregate(Enumerable.Empty<JsonProperty>(), MergeProperties);

        // Add all properties from settied flag files
        foreach (var feature in GetFlags(jsonPropertiesCollection))
        {
            // Duplicate names can still reach this loop from within a single file, so the last
            // value wins instead of Add throwing.
            if (allFeatureFlags.ContainsKey(feature.Feature))
            {
                allFeatureFlags[feature.Feature] = feature.Enabled;
                continue;
            }
            allFeatureFlags.Add(feature.Feature, feature.Enabled);
        }

        // Fill other flags as false
        FillOtherFlagsAs(false);
    }

    private void FillOtherFlagsAs(bool value)
    {
        // Every enum value ends up in the dictionary, so IsEnabled never throws
        // KeyNotFoundException after LoadFlags; before LoadFlags it does.
        foreach (var f in AllowedFlags.Where(f => !allFeatureFlags.ContainsKey(f)))
        {
            allFeatureFlags.Add(f, value);
        }
    }

    /// <summary>
    /// Gets the flags from the provided JSON features.
    /// </summary>
    /// <param name="jsonFeatures">The JSON features to extract flags from.</param>
    /// <returns>A list of flags extracted from the JSON features.</returns>
    protected List<SettedFlag<T>> GetFlags(IEnumerable<JsonProperty> jsonFeatures)
    {
        List<SettedFlag<T>> flags = new(AllowedFlags.Length);

        foreach (var feature in jsonFeatures)
        {
            // Check, if feature is contains in our Features enum
            if (Enum.TryParse(feature.Name, out T flag))
            {
                flags.Add(new(flag, feature.Value.IsFeatureEnabled(LaunchedAssembly)));
            }
        }

        return flags;
    }

    protected static IEnumerable<JsonProperty> MergeProperties(IEnumerable<JsonProperty> primary, IEnumerable<JsonProperty> additional)
    {
        // Iterate through primary collection replacing properties by reference from additional collection with same name
        foreach (var item in primary)
        {
            // Replaces a property with the same-named one from the later file while keeping its
            // original position, e.g. primary {A:true,B:false} and additional {B:true} yields
            // A:true, B:true.
            yield return additional.FirstOrDefault(p => p.Name == item.Name, item);
        }
        // After that return all properties from additional collection with no reference with same name from primary collection
        foreach (var item in additional.Where(p => primary.All(pp => pp.Name != p.Name)))
        {
            yield return item;
        }
    }

    /// <inheritdoc/>
    public bool IsEnabled(T feature) => allFeatureFlags[feature];
}
