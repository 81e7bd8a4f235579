using System.IO.Abstractions;
using Splat;

namespace Interactive.Runner.Helpers;

public static class MutableDependencyResolverExtensions
{
    /// <summary>
    /// Registers the real file system as the one <see cref="IFileSystem"/> (the Runner's settings and history read
    /// and write through it).
    /// </summary>
    public static IMutableDependencyResolver RegisterFileSystem(this IMutableDependencyResolver resolver)
        => resolver.RegisterLazySingletonAnd<IFileSystem>(() => new FileSystem());
}
