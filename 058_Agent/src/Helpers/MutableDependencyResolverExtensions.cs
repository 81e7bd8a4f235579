using System.IO.Abstractions;
using Splat;

namespace Agent.Helpers;

public static class MutableDependencyResolverExtensions
{
    /// <summary>Registers the real file system as the one <see cref="IFileSystem"/> the robots' activities resolve.</summary>
    public static IMutableDependencyResolver RegisterFileSystem(this IMutableDependencyResolver resolver)
        => resolver.RegisterLazySingletonAnd<IFileSystem>(() => new FileSystem());
}
