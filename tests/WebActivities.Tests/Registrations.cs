using System.Runtime.CompilerServices;
using Desktop.Core.Extensions;
using Splat;
using VALVINOR.Core.ScriptEnvironment;
using VALVINOR.Engine;

namespace WebActivities.Tests;

internal static class Registrations
{
    /// <summary>The run mode the search activities read: a plain run, as the Runner sets it; xdotool for the real mouse.</summary>
    [ModuleInitializer]
    internal static void Register() =>
        Locator.CurrentMutable.RegisterXdo().RegisterConstant<IRunModeGetter>(new ScriptVariantEnvironment { IsRun = true, RunMode = RunMode.Execute });
}
