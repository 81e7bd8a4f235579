namespace VALVINOR.Engine
{
    /// <summary>
    /// How the current script is being run (web and desktop activities highlight elements in Debug).
    /// </summary>
    public enum RunMode
    {
        Execute,
        Debug
    }
}

namespace VALVINOR.Core.ScriptEnvironment
{
    /// <summary>
    /// Whether a script is running now and in which mode; the host registers it in Splat.
    /// </summary>
    public interface IRunModeGetter
    {
        bool IsRun { get; }

        VALVINOR.Engine.RunMode RunMode { get; }
    }

    /// <summary>
    /// The host's setting for highlighting found elements during a debug run.
    /// </summary>
    public interface IDebugHighliteInfo
    {
        bool EnableHighliteOnDebug { get; }

        int HighlitingMilleconds { get; }
    }
}
