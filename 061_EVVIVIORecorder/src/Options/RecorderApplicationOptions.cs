using System.Globalization;
using System.Text.Json.Serialization;
using FluentAssertions;

namespace EVVIVIO.Recorder.Options
{
    /// <summary>
    /// Models the recorder specific application options.
    /// </summary>
    public sealed record RecorderApplicationOptions
        : IRecorderApplicationOptions
    {
        /// <summary>
        /// This has no default, so it holds the enum's zero value until the required init runs.
        /// </summary>
        private readonly AppRunMode _startupAppRunMode;
        private readonly VALVINOR.Recorder.RecorderOrPickerMode _startupRecorderPickerMode;

        /// <summary>
        /// Creates a new <see cref="RecorderApplicationOptions"/>.
        /// </summary>
        public RecorderApplicationOptions()
        {
            // The property is required, so the JSON deserializer and object initializers must
            // still supply a value, which replaces this one.
            _startupRecorderPickerMode = VALVINOR.Recorder.RecorderOrPickerMode.ToUiElement;
            // Keeps the list non-null when JSON or an initializer omits it.
            ScriptVariableNames = System.Array.Empty<string>();
        }

        /// <summary>
        /// Gets the startup app mode.
        /// </summary>
        public required AppRunMode StartupAppMode
        {
            get => _startupAppRunMode;
            init
            {
                // BeDefined rejects integers that match no enum member, such as an unknown number
                // read from JSON.
                value.Should().BeDefined();

                _startupAppRunMode = value;
            }
        }

        /// <summary>
        /// Gets the startup recorder picker mode.
        /// </summary>
        public required VALVINOR.Recorder.RecorderOrPickerMode StartupRecorderPickerMode
        {
            get => _startupRecorderPickerMode;
            init
            {
                // Unspecified is excluded as well, because startup needs a concrete picker mode.
                value.Should().BeDefined().And.NotBe(VALVINOR.Recorder.RecorderOrPickerMode.Unspecified);

                _startupRecorderPickerMode = value;
            }
        }

        /// <summary>
        /// Gets the value indicating whether the root element should be selected when the mouse hook hits an element.
        /// </summary>
        public bool RootElementOnly
        {
            get;
            init;
        }

        /// <summary>
        /// Gets the culture that overrides the UI culture, if any.
        /// </summary>
        [JsonConverter(typeof(CultureInfoJsonConverter))]
        public CultureInfo? UiCultureOverride
        {
            get;
            init;
        }

        /// <summary>
        /// Gets the names of the variables that shouldn't be included in the generated script and should be included
        /// in dependency detection.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<string> ScriptVariableNames
        {
            get;
            init;
        }

        /// <summary>
        /// Gets a value indicating whether the generated script should reverse XPath nodes.
        /// </summary>
        public bool ReverseXPathNodes
        {
            get;
            init;
        }
    }
}
