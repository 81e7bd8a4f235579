namespace EVVIVIO.FeatureFlags;

/// <summary>
/// Interface that represents the contract for a feature manager.
/// It has common function to use in production or development.
/// However in testc case, we should use more advanced TestFeatureManager.
/// </summary>
/// <typeparam name="T">The type of the feature flag.</typeparam>
public interface IFeatureManager<T> where T : struct, Enum
{

    /// <summary>
    /// Checks if the specified feature is enabled.
    /// </summary>
    /// <param name="feature">What feature to check.</param>
    /// <returns>True if feature is enabled, false otherwise.</returns>
    bool IsEnabled(T feature);
}
