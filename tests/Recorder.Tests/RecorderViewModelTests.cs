using System.IO.Pipes;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using EVVIVIO.Recorder;
using EVVIVIO.Recorder.Actions;
using EVVIVIO.Recorder.Actions.Listeners;
using EVVIVIO.Recorder.Desktop.Recording;
using EVVIVIO.Recorder.Mvvm.ViewModels;
using EVVIVIO.Recorder.Options;
using EVVIVIO.Recorder.Picker;
using EVVIVIO.Recorder.Rpc;
using EVVIVIO.Recorder.Rpc.Messages;
using Nerdbank.Streams;
using OneOf;
using ReactiveUI;
using StreamJsonRpc;
using VALVINOR.Recorder;
using VALVINOR.XPath;
using Web.Core.Browsers.Chromium;
using WebActivities.Tests;
using Xunit;

// The web picker and recorder tests each start a Chromium whose 059 pipe any Chromium client of this process may reach.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Recorder.Tests;

public class RecorderViewModelTests
{
    private static readonly RecorderApplicationOptions _options = new()
    {
        StartupAppMode = AppRunMode.Recorder,
        StartupRecorderPickerMode = RecorderOrPickerMode.DesktopRPA,
    };

    private readonly Subject<OneOf<RecorderAction, Exception>> _input = new();
    private readonly Studio _studio = new();
    private readonly RecorderViewModel _recorder;

    public RecorderViewModelTests()
    {
        var (recorderEnd, studioEnd) = FullDuplexStream.CreatePair();
        JsonRpc.Attach(studioEnd, _studio);
        var pickers = new ElementPickerFactory([]);
        _recorder = new RecorderViewModel(
            new Listeners(_input),
            new Streams(recorderEnd),
            new JsonRpcConnector(),
            new Factory<RecorderActionViewModel>(() => new RecorderActionViewModel(
                pickers,
                new Factory<PickerViewModel>(() => new PickerViewModel(pickers, _options)),
                new Factory<ElementInformationViewModel>(() => new ElementInformationViewModel()))),
            _options);
        _recorder.Activator.Activate();
    }

    [Fact]
    public async Task Recorded_actions_are_listed_reordered_removed_and_sent_to_studio()
    {
        Record("/Window/Button[@Name = 'OK']");
        _input.OnNext(new InvalidOperationException("hook lost"));
        _input.OnNext(new TypeIntoElementRecorderAction { RecorderMode = RecorderOrPickerMode.DesktopRPA, XPathSettings = Path("/Window/Edit"), Text = "abc" });
        Record("/Window/Button[@Name = 'Cancel']");

        await _recorder.StopListenerCommand.Execute();
        Record("/Window/Ignored");
        await _recorder.StartListenerCommand.Execute();
        Record("/Window/Last");

        Assert.Equal(["/Window/Button[@Name = 'OK']", "/Window/Edit", "/Window/Button[@Name = 'Cancel']", "/Window/Last"], _recorder.RecordedActions.Select(a => a.XPath));
        Assert.True(_recorder.RecordedActions[0].IsFirst);
        Assert.False(await _recorder.RecordedActions[0].UpCommand.CanExecute.FirstAsync());

        await _recorder.RecordedActions[0].DownCommand.Execute();
        await _recorder.RecordedActions[2].RemoveCommand.Execute();
        Assert.Equal(["/Window/Edit", "/Window/Button[@Name = 'OK']", "/Window/Last"], _recorder.RecordedActions.Select(a => a.XPath));
        Assert.True(_recorder.RecordedActions[2].IsLast);

        await _recorder.CompleteCommand.Execute();

        var sent = _studio.Message!.Actions;
        Assert.Equal(["/Window/Edit", "/Window/Button[@Name = 'OK']", "/Window/Last"], sent.Select(a => a.XPathSettings.XPath));
        Assert.Equal("abc", Assert.IsType<TypeIntoElementRecorderAction>(sent[0]).Text);
        Assert.Equal(Activities.Desktop.Core.MouseClickType.DoubleClick, Assert.IsType<ClickElementRecorderAction>(sent[1]).ClickType);
    }

    [Fact]
    public async Task Editing_an_xpath_pauses_recording_and_a_saved_picker_replaces_it()
    {
        Record("/Window/Button");
        var action = _recorder.RecordedActions[0];
        action.ShowPickerWindowInteraction.RegisterHandler(async context =>
        {
            // The picker window opens after the command has started; by then recording has paused.
            await _recorder.StartListenerCommand.CanExecute.FirstAsync(canStart => canStart).Timeout(TimeSpan.FromSeconds(5));
            Record("/Window/WhileEditing");
            Assert.Equal("/Window/Button", context.Input.ElementInformationViewModel.XPathSettings!.XPath);
            context.Input.ElementInformationViewModel.XPathSettings = Path("/Window/Pane/Button");
            await context.Input.CompleteCommand.Execute();
            context.SetOutput(System.Reactive.Unit.Default);
        });

        await action.EditXPathCommand.Execute();
        Record("/Window/AfterEditing");

        Assert.Equal(["/Window/Pane/Button", "/Window/AfterEditing"], _recorder.RecordedActions.Select(a => a.XPath));
    }

    [Fact]
    public async Task The_recorder_app_sends_the_completed_actions_to_studios_pipe()
    {
        var (pipeName, studio, serving) = ServeStudio();
        var recorder = EVVIVIO.Recorder.Desktop.App.CreateRecorderViewModel(new Listeners(_input), new ElementPickerFactory([]), _options, pipeName);
        recorder.Activator.Activate();

        Record("/Window/Button");
        await recorder.CompleteCommand.Execute();
        await serving.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal("/Window/Button", Assert.Single(studio.Message!.Actions).XPathSettings.XPath);
    }

    [Fact]
    public async Task The_recorder_app_records_a_click_and_typed_text_in_Chromium_through_the_extension()
    {
        // The page plays the user (059 serves one client at a time, and the recorder holds it): it clicks and types again and again.
        using var chromium = new Chromium("""
            <!DOCTYPE html><html><body><button>Go</button><input name="who"><script>
            const input = document.querySelector('input');
            setInterval(() => { document.querySelector('button').click(); input.value = 'Ann'; input.dispatchEvent(new Event('change')); }, 300);
            </script></body></html>
            """);
        _ = new ChromeBrowser(null, chromium.Url, 30000, CancellationToken.None);
        var (pipeName, studio, serving) = ServeStudio();
        var options = new RecorderApplicationOptions { StartupAppMode = AppRunMode.Recorder, StartupRecorderPickerMode = RecorderOrPickerMode.WebAutomation };
        var recorder = EVVIVIO.Recorder.Desktop.App.CreateRecorderViewModel(new BrowserActionListener.Factory(), new ElementPickerFactory([]), options, pipeName);
        recorder.Activator.Activate();

        for (var end = DateTime.UtcNow.AddSeconds(30); recorder.RecordedActions.Count < 4 && DateTime.UtcNow < end;)
            await Task.Delay(100);
        await recorder.CompleteCommand.Execute();
        await serving.WaitAsync(TimeSpan.FromSeconds(10));

        var sent = studio.Message!.Actions;
        Assert.Equal("/html[1]/body[1]/button[1]", sent.OfType<ClickElementRecorderAction>().First().XPathSettings.XPath);
        var typed = sent.OfType<TypeIntoElementRecorderAction>().First();
        Assert.Equal(("/html[1]/body[1]/input[1]", "Ann"), (typed.XPathSettings.XPath, typed.Text));
    }

    /// <summary>Studio's end of the recorder pipe: takes one connection and keeps the message sent on it.</summary>
    private static (string PipeName, Studio Studio, Task Serving) ServeStudio()
    {
        var pipeName = "EVVIVIO.Recorder.Tests." + Guid.NewGuid().ToString("N");
        var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        var studio = new Studio();
        return (pipeName, studio, Task.Run(async () =>
        {
            await using (pipe)
            {
                await pipe.WaitForConnectionAsync();
                using var rpc = JsonRpc.Attach(pipe, studio);
                await rpc.Completion;
            }
        }));
    }

    private void Record(string xpath)
        => _input.OnNext(new ClickElementRecorderAction { RecorderMode = RecorderOrPickerMode.DesktopRPA, XPathSettings = Path(xpath), ClickType = Activities.Desktop.Core.MouseClickType.DoubleClick });

    private static XPathSettings Path(string xpath) => XPathSettings.TryParse(xpath, out _);

    public sealed class Studio : IRecorderRpcServer
    {
        public RecorderActionsMessage? Message { get; private set; }

        public Task SendRecorderActionsAsync(RecorderActionsMessage message, CancellationToken cancellationToken = default)
        {
            Message = message;
            return Task.CompletedTask;
        }

        public void Dispose() { }
    }

    private sealed class Listeners(IObservable<OneOf<RecorderAction, Exception>> input) : IActionListenerFactory
    {
        public IEnumerable<RecorderOrPickerMode> GetRegisteredModes() => [RecorderOrPickerMode.DesktopRPA];

        public IActionListener Create(RecorderOrPickerMode mode) => new Listener(input);
    }

    private sealed class Listener(IObservable<OneOf<RecorderAction, Exception>> input) : IActionListener
    {
        public IObservable<OneOf<RecorderAction, Exception>> Actions => input;

        public void Dispose() { }
    }

    private sealed class Streams(Stream stream) : IRpcStreamFactory
    {
        public Stream GetRpcStream() => stream;
    }
}

internal sealed class Factory<T>(Func<T> create) : IAbstractFactory<T>
{
    public T Create() => create();
}
