using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace EVVIVIO.FeatureFlags;

/// <summary>
/// TestFeatureManager is a generic feature manager that allows you to enable or disable features for testing purposes.
/// </summary>
/// <typeparam name="T">The type of the feature flag.</typeparam>
public class TestFeatureManager<T> : IFeatureManager<T> where T : struct, Enum
{
    /// <summary>
    /// AsyncLocal keeps flags scoped to the current async flow, so parallel tests don't see each
    /// other's settings, and changes made in child flows don't leak back to the caller.
    /// </summary>
    private static readonly AsyncLocal<HashSet<T>?> _asyncLocalEnabledFlags = new();

    private static readonly IReadOnlyList<string> _xunitAtributes = new[] { "Xunit.FactAttribute", "Xunit.TheoryAttribute" };

    /// <summary>
    /// Sets the features to be enabled for testing. The flag must be set asynchronously.
    /// </summary>
    public void SetEnabledFor(params T[] enabledFlags)
    {
        if (!FlagWasSetAsynchronously())
        {
            throw new InvalidOperationException("The flag must be set asynchronously.");
        }

        if (enabledFlags is null || !enabledFlags.Any())
        {
            return;
        }

        if (_asyncLocalEnabledFlags.Value is not null && _asyncLocalEnabledFlags.Value.Any())
        {
            // A new set is assigned instead of mutating the existing one, because the shared
            // instance is visible to parent and sibling flows that captured it.
            var newEnabledFlags = new HashSet<T>(_asyncLocalEnabledFlags.Value);
            newEnabledFlags.UnionWith(enabledFlags);
            _asyncLocalEnabledFlags.Value = newEnabledFlags;
            return;
        }

        _asyncLocalEnabledFlags.Value = new HashSet<T>(enabledFlags);
    }

    /// <summary>
    /// Checks if a feature is enabled.
    /// </summary>
    public bool IsEnabled(T feature) => _asyncLocalEnabledFlags.Value is null
        ? false
        : _asyncLocalEnabledFlags.Value.Contains(feature);

    private static bool FlagWasSetAsynchronously()
    {
        var stackTrace = new StackTrace();

        foreach (var frame in stackTrace.GetFrames())
        {
            var method = frame.GetMethod();

            if (method is null)
            {
                continue;
            }

            // A compiler-generated type with MoveNext marks an async state machine; it is found
            // before the test method's frame only if the call came from async code.
            if (method.DeclaringType?.GetCustomAttributes(typeof(CompilerGeneratedAttribute), inherit: false).Any() is true
                && method.Name.Contains("MoveNext"))
            {
                return true;
            }

            // Reaching an xunit test method frame first means the caller is synchronous; frames
            // outside tests with neither marker also return false.
            var attribute = method.CustomAttributes.Select(x => x.AttributeType.FullName).Intersect(_xunitAtributes);

            if (attribute.Any())
            {
                // set must be in method_name() and MoveNext() because set must be executed in async stream
                return false;
            }
        }

        return false;
    }
}
