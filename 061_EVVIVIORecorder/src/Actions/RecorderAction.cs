using VALVINOR.Recorder;
using VALVINOR.XPath;

namespace EVVIVIO.Recorder.Actions
{
    /// <summary>
    /// One recorded user action on an element, sent to Studio to become a step.
    /// </summary>
    public abstract record RecorderAction
    {
        public required RecorderOrPickerMode RecorderMode { get; init; }

        public required XPathSettings XPathSettings { get; init; }
    }

    public sealed record ClickElementRecorderAction : RecorderAction
    {
        public Activities.Desktop.Core.MouseClickType ClickType { get; init; }
    }

    public sealed record TypeIntoElementRecorderAction : RecorderAction
    {
        public required string Text { get; init; }
    }
}
