namespace VALVINOR.Core
{
    /// <summary>
    /// An interactive dialog of the host (message box, input box) that activities of type
    /// <typeparamref name="T"/> are shown through; the host registers its implementation in Splat.
    /// </summary>
    public interface IMessage<T>
    {
        /// <summary>Shows the activity's dialog and returns once it is answered or closed (an input box's answer set on it).</summary>
        void Show(T activity);
    }
}

namespace VALVINOR.Core.ScriptEnvironment
{
    /// <summary>
    /// The host's side of <see cref="IRunModeGetter"/>: it marks a script as running and in which mode.
    /// </summary>
    public interface IRunModeSetter
    {
        bool IsRun { get; set; }

        VALVINOR.Engine.RunMode RunMode { get; set; }
    }

    /// <summary>
    /// One instance serves both interfaces, so what the host sets is what activities read.
    /// </summary>
    public class ScriptVariantEnvironment : IRunModeGetter, IRunModeSetter
    {
        public bool IsRun { get; set; }

        public VALVINOR.Engine.RunMode RunMode { get; set; }
    }
}
