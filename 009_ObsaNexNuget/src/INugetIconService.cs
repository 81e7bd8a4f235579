using NuGet.Protocol.Core.Types;

namespace ObsaNex.Nuget;

/// <summary> The icon of a package, from its icon URL or from inside a local .nupkg. </summary>
public interface INugetIconService
{
    /// <returns>The image bytes, or null when the package has no icon or it cannot be read.</returns>
    Task<byte[]?> GetIconAsync(IPackageSearchMetadata metadata);
}
