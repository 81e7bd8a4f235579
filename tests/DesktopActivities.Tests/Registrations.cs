using System.Runtime.CompilerServices;
using Desktop.Core.Extensions;
using Images.Core.Extensions;
using Splat;

namespace DesktopActivities.Tests;

internal static class Registrations
{
    /// <summary>The desktop back ends, registered as the Runner registers them, before any run.</summary>
    [ModuleInitializer]
    internal static void Register() =>
        Locator.CurrentMutable.BuildsDesktopSplatRegistrations().RegisterVirtualScreen().RegisterImageMatcher();
}
