using System.Globalization;
using EVVIVIO.Recorder;
using EVVIVIO.Recorder.Options;
using EVVIVIO.Recorder.Picker;
using VALVINOR.Recorder;
using Xunit;

namespace SmallParts.Tests;

public class RecorderTests
{
    private readonly RecorderApplicationOptionsJsonSerializer _serializer = new();

    [Fact]
    public void Options_are_saved_and_loaded_as_json()
    {
        var options = new RecorderApplicationOptions
        {
            StartupAppMode = AppRunMode.Recorder,
            StartupRecorderPickerMode = RecorderOrPickerMode.WebPicker,
            UiCultureOverride = new CultureInfo("ru-RU"),
            ScriptVariableNames = ["browser", "row"],
            ReverseXPathNodes = true
        };

        var json = _serializer.Serialize(options);
        Assert.Contains("\"uiCultureOverride\":\"ru-RU\"", json);

        var loaded = _serializer.Deserialize(json);
        Assert.Equal(RecorderOrPickerMode.WebPicker, loaded.StartupRecorderPickerMode);
        Assert.Equal(options.UiCultureOverride, loaded.UiCultureOverride);
        Assert.Equal(["browser", "row"], loaded.ScriptVariableNames);
        Assert.True(loaded.ReverseXPathNodes);
    }

    [Fact]
    public void Options_without_a_concrete_picker_mode_or_text_are_refused()
    {
        Assert.ThrowsAny<Exception>(() => _serializer.Deserialize("""{"startupAppMode":0,"startupRecorderPickerMode":0}"""));
        Assert.Throws<ArgumentException>(() => _serializer.Deserialize(""));
    }

    [Fact]
    public void Pickers_are_created_by_mode()
    {
        var factory = new ElementPickerFactory(
        [
            new ElementPickerRegistration(RecorderOrPickerMode.WebPicker, new Factory(3)),
            new ElementPickerRegistration(RecorderOrPickerMode.DesktopRPA, new Factory(5)),
            new ElementPickerRegistration(RecorderOrPickerMode.WebPicker, new Factory(7)),
        ]);

        Assert.Equal([RecorderOrPickerMode.WebPicker, RecorderOrPickerMode.DesktopRPA], factory.GetRegisteredModes());
        Assert.Equal(3, factory.Create(RecorderOrPickerMode.WebPicker).CountMatchingElementsAsync("//a").Result);
        Assert.Equal(5, factory.Create(RecorderOrPickerMode.DesktopRPA).CountMatchingElementsAsync("//a").Result);
        Assert.Throws<NotSupportedException>(() => factory.Create(RecorderOrPickerMode.Picker));
    }

    private sealed class Factory(int count) : IAbstractFactory<IElementPicker>
    {
        public IElementPicker Create() => new Picker(count);
    }

    private sealed class Picker(int count) : IElementPicker
    {
        public Task<HighlightResult> HighlightElementsAsync(string xpath, TimeSpan duration, CancellationToken cancellationToken = default)
            => Task.FromResult(new HighlightResult { ElementCount = count });

        public Task<int> CountMatchingElementsAsync(string xpath, CancellationToken cancellationToken = default)
            => Task.FromResult(count);
    }
}
