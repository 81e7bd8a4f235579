using System.Reflection;
using System.Text.Json;

namespace EVVIVIO.FeatureFlags;

/// <summary>
/// Extension methods for checking feature flags in JSON.
/// </summary>
public static class JsonElementExtensions
{
    private const string GeneralWrongFormatMessage = "Feature have wrong format, it can be True, False, Object with Value or Release Properties";

    private const string WrongValueFormatMessage = "Value property should be True of False";

    /// <summary>
    /// Check that feature have Enabled property
    /// </summary>
    /// <param name="possibleHaveValuePropertyObject">Possible JsonObject JsonElement</param>
    private static bool? CheckEnabledProperty(this JsonElement possibleHaveValuePropertyObject)
    {
        // Check that Enabled property is present.
        if (possibleHaveValuePropertyObject.TryGetProperty("Enabled", out var enablePropertyValue))
        {
            // Enabled takes precedence over Release; a present but non-boolean Enabled throws
            // instead of falling back to Release.
            return enablePropertyValue.ValueKind switch
            {
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                _ => throw new FormatException(WrongValueFormatMessage)
            };
        }
        // Enabled property absent
        return null;
    }

    /// <summary>
    /// Check that feature have Release property
    /// </summary>
    /// <param name="possibleHaveReleasePropertyObject">Possible JsonObject JsonElement</param>
    /// <param name="launchedAssembly"> Launched assembly </param>
    private static bool? CheckReleaseProperty(this JsonElement possibleHaveReleasePropertyObject, Assembly launchedAssembly)
    {
        if (!possibleHaveReleasePropertyObject.TryGetProperty("Release", out var releasePropertyValue))
        {
            return null;
        }

        // GetString throws InvalidOperationException for kinds other than string, number or null,
        // such as a boolean or an array.
        string? parsingString = releasePropertyValue.ValueKind == JsonValueKind.Number
            ? releasePropertyValue.GetRawText()
            : releasePropertyValue.GetString();

        if (!Version.TryParse(parsingString, out Version? version))
        {
            // Trying to find out if it's just a number, e.g. "Release": 3
            if (int.TryParse(parsingString, out int major))
            {
                version = new Version(major, 0);
            }
            else
            {
                // An unparsable Release returns null, so the caller reports the general format
                // error.
                return null;
            }
        }

        var currentVersion = launchedAssembly.GetName().Version ?? throw new ArgumentException("Cannot get version of launched assembly", nameof(launchedAssembly));

        return currentVersion >= version;
    }

    /// <summary>
    /// Checks if a feature is enabled based on the provided JSON element.
    /// </summary>
    /// <param name="featureValue">The JSON element representing the feature.</param>
    /// <param name="launchedAssembly">The assembly where the JSON element is defined.</param>
    /// <returns>True if the feature is enabled, false otherwise.</returns>
    /// <exception cref="FormatException">Thrown when the feature has an invalid format.</exception>
    public static bool IsFeatureEnabled(this JsonElement featureValue, Assembly launchedAssembly) => featureValue.ValueKind switch
    {
        JsonValueKind.True => true,
        JsonValueKind.False => false,
        JsonValueKind.Object => featureValue.CheckEnabledProperty() ?? featureValue.CheckReleaseProperty(launchedAssembly) ?? throw new FormatException(GeneralWrongFormatMessage),
        _ => throw new FormatException(GeneralWrongFormatMessage),
    };
}
