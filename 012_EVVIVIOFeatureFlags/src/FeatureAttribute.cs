namespace EVVIVIO.FeatureFlags;

/// <summary>
/// Attribute to allow or disallow invocation of a method in relation to feature flag check.
/// </summary>
/// <example>
///  <code>
/// [Feature(Features.MyFeature, true)]
/// public void MyFunction()
/// </code>
/// </example>
/// <param name="feature">Enum expected that represents the feature flag.</param>
/// <param name="isEnabled">Expected feature flag value.</param>
/// <exception cref="ArgumentException">Raise when feature is not an Enum.</exception>
[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Method)]
public sealed class FeatureAttribute(object feature, bool isEnabled = true) : Attribute
{
    /// <summary>
    /// Any non-enum value fails at attribute construction, so a misplaced argument surfaces as soon
    /// as the attribute is read through reflection, not when the flag is checked.
    /// </summary>
    public object Feature { get; } = feature is Enum f ? f : throw new ArgumentException(nameof(feature));

    public bool IsEnabled { get; } = isEnabled;
}
