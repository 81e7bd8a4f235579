using Splat;

namespace Images.Core.Extensions;

public static class MutableDependencyResolverExtensions
{
    /// <summary>
    /// Registers the <see cref="IVirtualScreen"/> of this OS: GDI on Windows, X11 elsewhere.
    /// </summary>
    public static IMutableDependencyResolver RegisterVirtualScreen(this IMutableDependencyResolver resolver)
        => resolver.RegisterLazySingletonAnd<IVirtualScreen>(() => OperatingSystem.IsWindows() ? new WindowsVirtualScreen() : new X11VirtualScreen());

    /// <summary>
    /// Registers <see cref="ImageMatcher"/> as <see cref="IImageMatcher"/>.
    /// </summary>
    public static IMutableDependencyResolver RegisterImageMatcher(this IMutableDependencyResolver resolver)
        => resolver.RegisterLazySingletonAnd<IImageMatcher>(() => new ImageMatcher());
}
