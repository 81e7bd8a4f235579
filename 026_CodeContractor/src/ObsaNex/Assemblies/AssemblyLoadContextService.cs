using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.CodeAnalysis;

namespace ObsaNex.Assemblies;

/// <summary>
/// Loads dependency assemblies into the default load context, keeps their references, and gives
/// the references of every loaded assembly with a file or a stored image.
/// </summary>
public sealed class AssemblyLoadContextService : IAssemblyLoadContextService
{
    private readonly ConcurrentDictionary<string, Assembly> _loaded = new();
    private readonly ConcurrentDictionary<Assembly, MetadataReference> _references = new();
    private readonly ConcurrentDictionary<Assembly, string> _xmlDocs = new();
    private readonly object _cacheLock = new();
    private List<MetadataReference> _cache = new();

    public ResolveEventHandler AssemblyResolver => (_, args) =>
        _loaded.TryGetValue(new AssemblyName(args.Name).Name ?? args.Name, out var assembly) ? assembly : null;

    public Assembly LoadFromStream(Stream assembly, string id)
    {
        var loaded = AssemblyLoadContext.Default.LoadFromStream(assembly);
        _loaded[loaded.GetName().Name!] = loaded;
        return loaded;
    }

    public void AssemblyReady(Assembly assembly, MetadataReference reference) => _references[assembly] = reference;

    public void AddXmlDocToAssembly(Assembly assembly, string? xmlDoc)
    {
        if (xmlDoc is not null)
        {
            _xmlDocs[assembly] = xmlDoc;
        }
    }

    public void RefreshReferenceCache()
    {
        var references = new List<MetadataReference>();
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (_references.TryGetValue(assembly, out var reference))
            {
                references.Add(reference);
            }
            else if (!assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
            {
                references.Add(MetadataReference.CreateFromFile(assembly.Location));
            }
        }

        lock (_cacheLock)
        {
            _cache = references;
        }
    }

    public IEnumerable<MetadataReference> GetExecutableReferencesMetadata()
    {
        lock (_cacheLock)
        {
            if (_cache.Count == 0)
            {
                RefreshReferenceCache();
            }

            return _cache.ToList();
        }
    }
}

public static class AssemblyLoadContextExtensions
{
    /// <summary>
    /// Lets the context resolve a dependency from the folder of <paramref name="assembly"/>.
    /// </summary>
    public static void AllowResolvingFromAssemblyDirectory(this AssemblyLoadContext context, Assembly assembly)
    {
        var directory = Path.GetDirectoryName(assembly.Location);
        if (string.IsNullOrEmpty(directory))
        {
            return;
        }

        context.Resolving += (ctx, name) =>
        {
            var file = Path.Combine(directory, name.Name + ".dll");
            return File.Exists(file) ? ctx.LoadFromAssemblyPath(file) : null;
        };
    }
}
