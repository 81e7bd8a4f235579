namespace VALVINOR.Engine.Enums
{
    /// <summary>When a script exception pauses the run (LocalizedEnums PauseOnScriptExceptionMode_*).</summary>
    public enum PauseOnScriptExceptionMode
    {
        Off,
        Always,
        OnlyDebug,
    }

    /// <summary>Which script exceptions pause the run (LocalizedEnums PauseOnScriptExceptionHandlingMode_*).</summary>
    public enum PauseOnScriptExceptionHandlingMode
    {
        Any,
        HandledOnly,
        UnhandledOnly,
    }
}
