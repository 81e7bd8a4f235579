using Desktop.Core.BlockInputProviders;
using Desktop.Core.Keyboard;
using Desktop.Core.Mouse;
using Desktop.Core.Services;
using Splat;

namespace Desktop.Core.Extensions;

/// <summary>
/// Registers the desktop back ends of this OS: user32 on Windows, xdotool and xinput (X11) elsewhere.
/// </summary>
public static class MutableDependencyResolverExtensions
{
    /// <summary>
    /// Registers <see cref="IXdo"/> where there is X11 (not on Windows).
    /// </summary>
    public static IMutableDependencyResolver RegisterXdo(this IMutableDependencyResolver resolver)
        => OperatingSystem.IsWindows() ? resolver : resolver.RegisterLazySingletonAnd<IXdo>(() => new XdoTool());

    /// <summary>
    /// Registers <see cref="IBlockInputProvider"/>: user32 on Windows, xinput (X11) elsewhere.
    /// </summary>
    public static IMutableDependencyResolver RegisterBlockInputProvider(this IMutableDependencyResolver resolver)
        => resolver.RegisterLazySingletonAnd<IBlockInputProvider>(() => OperatingSystem.IsWindows()
            ? new WindowsBlockInputProvider()
            : new XinputBlockInputProvider());

    /// <summary>
    /// On Windows the emulator lets blocked input through while it types, so it takes the
    /// registered <see cref="IBlockInputProvider"/>; elsewhere it needs <see cref="IXdo"/>.
    /// </summary>
    public static IMutableDependencyResolver RegisterKeyboardEmulator(this IMutableDependencyResolver resolver)
        => resolver.RegisterLazySingletonAnd<IKeyboardEmulator>(() => OperatingSystem.IsWindows()
            ? new WindowsKeyboardEmulator(Locator.Current.GetService<IBlockInputProvider>() ?? new WindowsBlockInputProvider())
            : new XdoKeyboardEmulator(Required<IXdo>()));

    public static IMutableDependencyResolver RegisterMouseEmulator(this IMutableDependencyResolver resolver)
        => resolver.RegisterLazySingletonAnd<IMouseEmulator>(() => OperatingSystem.IsWindows()
            ? new WindowsMouseEmulator()
            : new XdoMouseEmulator(Required<IXdo>()));

    /// <summary>
    /// All the desktop back ends in one call (xdotool, block input, keyboard, mouse).
    /// </summary>
    public static IMutableDependencyResolver BuildsDesktopSplatRegistrations(this IMutableDependencyResolver resolver)
        => resolver.RegisterXdo().RegisterBlockInputProvider().RegisterKeyboardEmulator().RegisterMouseEmulator();

    private static T Required<T>() => Locator.Current.GetService<T>()
        ?? throw new InvalidOperationException($"Service of type {typeof(T)} is not registered.");
}
