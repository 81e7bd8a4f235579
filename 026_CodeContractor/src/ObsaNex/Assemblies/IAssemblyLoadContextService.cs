using System.IO;
using System.Reflection;
using Microsoft.CodeAnalysis;

namespace ObsaNex.Assemblies;

/// <summary>
/// Loads the assemblies of a robot's dependencies and keeps their metadata references, so that
/// expressions and code completion compile against them.
/// </summary>
public interface IAssemblyLoadContextService
{
    /// <summary>Resolves a dependency that the default context does not find (for AppDomain.AssemblyResolve).</summary>
    ResolveEventHandler AssemblyResolver { get; }

    Assembly LoadFromStream(Stream assembly, string id);

    void AssemblyReady(Assembly assembly, MetadataReference reference);

    void AddXmlDocToAssembly(Assembly assembly, string? xmlDoc);

    void RefreshReferenceCache();

    IEnumerable<MetadataReference> GetExecutableReferencesMetadata();
}
