namespace EVVIVIO.Recorder.Picker
{
    /// <summary>
    /// Picks, highlights and counts the elements an XPath finds in one kind of application.
    /// </summary>
    public interface IElementPicker
    {
        Task<HighlightResult> HighlightElementsAsync(string xpath, TimeSpan duration, CancellationToken cancellationToken = default);

        Task<int> CountMatchingElementsAsync(string xpath, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Gives the element picker registered for a mode.
    /// </summary>
    public interface IElementPickerFactory
    {
        IEnumerable<VALVINOR.Recorder.RecorderOrPickerMode> GetRegisteredModes();

        IElementPicker Create(VALVINOR.Recorder.RecorderOrPickerMode pickerMode);
    }
}
