using System.Runtime.InteropServices;

namespace Agent;

/// <summary>
/// Process-wide power settings of the agent (the ObsaNex.Helpers.ProcessHelper of the same name finds
/// processes; this one stands in namespace Agent so App's calls bind here).
/// </summary>
internal static class ProcessHelper
{
    private const uint EsContinuous = 0x80000000;
    private const uint EsSystemRequired = 0x00000001;
    private const uint EsDisplayRequired = 0x00000002;

    /// <summary>
    /// Keeps the machine awake and the display on while the agent runs, so robots never work on a
    /// locked or sleeping screen.
    /// </summary>
    internal static void SetNoSleepDisplayOnMode() => SetThreadExecutionState(EsContinuous | EsSystemRequired | EsDisplayRequired);

    [DllImport("kernel32.dll")]
    private static extern uint SetThreadExecutionState(uint esFlags);
}
