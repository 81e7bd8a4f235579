using System.Reactive.Linq;
using EVVIVIO.Recorder;
using EVVIVIO.Recorder.Mvvm.ViewModels;
using EVVIVIO.Recorder.Options;
using EVVIVIO.Recorder.Picker;
using VALVINOR.Recorder;
using VALVINOR.XPath;
using Xunit;

namespace Recorder.Tests;

public class PickerViewModelTests
{
    [Fact]
    public async Task A_picked_path_is_shown_reversed_reduced_to_what_still_finds_the_element_and_highlighted()
    {
        var options = new RecorderApplicationOptions { StartupAppMode = AppRunMode.Picker, StartupRecorderPickerMode = RecorderOrPickerMode.WebPicker, ReverseXPathNodes = true };
        var picker = new Picker();
        var viewModel = new PickerViewModel(new ElementPickerFactory([new(RecorderOrPickerMode.WebPicker, new Factory<IElementPicker>(() => picker))]), options);

        Assert.False(await viewModel.CompleteCommand.CanExecute.FirstAsync());
        await viewModel.PickElementCommand.Execute();
        Assert.Equal(["button", "form", "body", "html"], viewModel.XPathNodes.Select(node => node.Name));

        await viewModel.ReduceXPathCommand.Execute();
        Assert.Equal("/html//form/button", viewModel.ElementInformationViewModel.XPathSettings!.XPath);

        Assert.Equal(1, await viewModel.HighlightCurrentElementCommand.Execute());
        Assert.Equal("c2NyZWVu", viewModel.ElementInformationViewModel.XPathSettings.ScreenShotBase64);

        viewModel.PickerMode = RecorderOrPickerMode.DesktopRPA;
        await Assert.ThrowsAsync<NotSupportedException>(async () => await viewModel.HighlightCurrentElementCommand.Execute());
        Assert.Equal("The DesktopRPA mode is not supported.", viewModel.ErrorText);
    }

    /// <summary>
    /// A page where only the html, form and button nodes are needed to find the one button.
    /// </summary>
    private sealed class Picker : IElementPicker
    {
        public Task<ElementInformation> PickElementAsync(ElementPickOptions options, CancellationToken cancellationToken = default)
            => Task.FromResult(new ElementInformation("button", XPathSettings.TryParse("/html/body/form/button", out _)));

        public Task<int> CountMatchingElementsAsync(string xpath, CancellationToken cancellationToken = default)
            => Task.FromResult(xpath.StartsWith("/html") && xpath.Contains("form") ? 1 : 3);

        public Task<HighlightResult> HighlightElementsAsync(string xpath, TimeSpan duration, CancellationToken cancellationToken = default)
            => Task.FromResult(new HighlightResult { ElementCount = 1, ScreenshotBase64 = "c2NyZWVu" });
    }
}
