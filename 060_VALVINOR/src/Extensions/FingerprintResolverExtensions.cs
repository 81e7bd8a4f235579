using Splat;
using VALVINOR.Engine.Fingerprint;

namespace VALVINOR.Extensions;

public static class FingerprintResolverExtensions
{
    /// <summary>
    /// Registers <see cref="SystemFingerprint"/> as <see cref="ISystemFingerprint"/>, a new instance per request.
    /// </summary>
    public static IMutableDependencyResolver RegisterFingerprint(this IMutableDependencyResolver resolver)
    {
        resolver.Register<ISystemFingerprint>(() => new SystemFingerprint());

        return resolver;
    }
}
