using FluentAssertions;

namespace EVVIVIO.Recorder.Picker
{
    /// <summary>
    /// Models the result of a element highlight call.
    /// </summary>
    public sealed class HighlightResult
    {
        private readonly int _elementCount;

        /// <summary>
        /// Creates a new <see cref="HighlightResult"/>.
        /// </summary>
        public HighlightResult()
        { }

        /// <summary>
        /// Gets the number of highlighted elements.
        /// </summary>
        public required int ElementCount
        {
            get => _elementCount;
            init
            {
                // A negative count fails the FluentAssertions check and throws before the field is
                // set. Zero is accepted.
                value.Should().BeGreaterThanOrEqualTo(0);
                _elementCount = value;
            }
        }

        /// <summary>
        /// Gets the screenshot data, or <see langword="null"/> if there is none.
        /// </summary>
        public string? ScreenshotBase64
        {
            get;
            init;
        }
    }
}
