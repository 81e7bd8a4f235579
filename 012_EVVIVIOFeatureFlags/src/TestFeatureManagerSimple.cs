namespace EVVIVIO.FeatureFlags;

/// <summary>
/// TestFeatureManagerSimple is a generic feature manager that allows you to enable or disable features for testing purposes.
/// </summary>
/// <typeparam name="T">The type of the feature flag.</typeparam>
public class TestFeatureManagerSimple<T> : IFeatureManager<T> where T : struct, Enum
{

    private List<T> EnabledFlags { get; }

    /// <summary>
    /// Initializes the TestFeatureManagerSimple with the specified enabled features.
    /// </summary>
    /// <param name="enabledFlags">The features to be enabled for testing.</param>
    public TestFeatureManagerSimple(params T[]? enabledFlags)
    {
        // The array is copied, so later changes to the caller's array don't affect the flags, and
        // a null argument gives an empty set.
        EnabledFlags = enabledFlags?.ToList() ?? [];
    }
    /// <summary>
    /// Checks if a feature is enabled.
    /// </summary>
    /// <param name="feature">The feature to check.</param>
    /// <returns>True if the feature is enabled, false otherwise.</returns>
    public bool IsEnabled(T feature) => EnabledFlags.Contains(feature);

    /// <summary>
    /// Loads the feature flags for the test feature manager.
    /// For test purposes no needeed, because flags are already loaded in constructor
    /// </summary>
    public void LoadFlags()
    { }

    /// <summary>
    /// Sets the value of a feature flag.
    /// </summary>
    /// <param name="flag">The feature flag to set.</param>
    /// <param name="value">The value to set for the feature flag.</param>
    public void SetFlag(T flag, bool value)
    {
        // Checking membership first keeps the list free of duplicates, so a single Remove fully
        // disables the flag.
        bool isInList = EnabledFlags.Contains(flag);

        if (value && !isInList)
        {
            EnabledFlags.Add(flag);
            return;
        }

        if (!value && isInList)
        {
            EnabledFlags.Remove(flag);
        }
    }
}
