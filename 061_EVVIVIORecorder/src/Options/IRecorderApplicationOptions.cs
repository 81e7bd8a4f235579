namespace EVVIVIO.Recorder.Options
{
    /// <summary>
    /// The recorder options the view models read.
    /// </summary>
    public interface IRecorderApplicationOptions
    {
        VALVINOR.Recorder.RecorderOrPickerMode StartupRecorderPickerMode { get; }

        System.Collections.Generic.IReadOnlyList<string> ScriptVariableNames { get; }

        bool ReverseXPathNodes { get; }
    }

    /// <summary>
    /// Turns <see cref="RecorderApplicationOptions"/> into text and back.
    /// </summary>
    public interface IRecorderApplicationOptionsSerializer
    {
        string Serialize(RecorderApplicationOptions options);

        RecorderApplicationOptions Deserialize(ReadOnlySpan<char> serializedValue);
    }

    /// <summary>
    /// Whether the application starts as the element picker or as the recorder.
    /// </summary>
    public enum AppRunMode
    {
        Picker,
        Recorder
    }
}
