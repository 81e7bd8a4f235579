namespace EVVIVIO.Recorder.Picker
{
    /// <summary>
    /// Picks, highlights and counts the elements an XPath finds in one kind of application.
    /// </summary>
    public interface IElementPicker
    {
        Task<HighlightResult> HighlightElementsAsync(string xpath, TimeSpan duration, CancellationToken cancellationToken = default);

        Task<int> CountMatchingElementsAsync(string xpath, CancellationToken cancellationToken = default);

        /// <summary>
        /// Lets the user pick an element and gives its name and path; a picker that cannot pick does not override it.
        /// </summary>
        Task<ElementInformation> PickElementAsync(ElementPickOptions options, CancellationToken cancellationToken = default)
            => throw new NotSupportedException();
    }

    /// <summary>
    /// A picked element: its display name and its path.
    /// </summary>
    public sealed record ElementInformation(string Name, VALVINOR.XPath.XPathSettings XPathSettings);

    /// <summary>
    /// Gives the element picker registered for a mode.
    /// </summary>
    public interface IElementPickerFactory
    {
        IEnumerable<VALVINOR.Recorder.RecorderOrPickerMode> GetRegisteredModes();

        IElementPicker Create(VALVINOR.Recorder.RecorderOrPickerMode pickerMode);
    }
}
