namespace EVVIVIO.FeatureFlags.Files;

/// <summary>
/// Represents a setted flag with a feature and its enabled state.
/// </summary>
/// <typeparam name="T">The type of the feature.</typeparam>
/// <param name="Feature">The feature.</param>
/// <param name="Enabled">The enabled state of the feature.</param>
public record SettedFlag<T>(T Feature, bool Enabled) where T : struct, Enum;
