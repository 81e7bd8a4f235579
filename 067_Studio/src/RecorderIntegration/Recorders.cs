using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using EVVIVIO.Recorder.Options;
using EVVIVIO.Recorder.Rpc;
using EVVIVIO.Recorder.Rpc.Messages;
using StreamJsonRpc;
using Studio.LocalizationUI;
using Studio.RecorderIntegration;
using VALVINOR.Logic;
using VALVINOR.Recorder;

namespace Recorder
{
	/// <summary>What the project screen's recorder menu starts.</summary>
	public enum RecorderMode
	{
		Screen,
		Web
	}

	/// <summary>A recorder of one kind: the mode its recorded actions are taken in.</summary>
	public interface IRecorder
	{
		RecorderOrPickerMode Mode { get; }
	}

	/// <summary>
	/// Studio's side of the recorder: serves IRecorderRpcServer on the named pipe PipeName (the recorder
	/// application connects to it and sends the actions the user kept), turns the actions of the recorder's mode
	/// into steps and closes with them as Result. Closed by the user, Result stays null. It starts the recorder
	/// application (EVVIVIO.Recorder.Desktop beside Studio) with the options as JSON and the pipe name as arguments.
	/// </summary>
	public class RecorderWindow : Window
	{
		private readonly IRecorder _recorder;
		private readonly IRecorderActionToStepConverter _converter = new GlobalRecorderActionToStepConverter();
		private readonly CancellationTokenSource _closing = new();

		public RecorderWindow(IRecorder recorder)
		{
			_recorder = recorder;
			Title = UIElements.ProjectWindow_RecorderButton;
			SizeToContent = SizeToContent.WidthAndHeight;
			var cancelButton = new Button { Content = UIElements.GptAssistant_Cancel, Margin = new Thickness(10) };
			cancelButton.Click += (_, _) => Close();
			Content = cancelButton;
			Loaded += async (_, _) => await ServeAsync();
			Closed += (_, _) => _closing.Cancel();
		}

		public static string PipeName => "EVVIVIO.Recorder." + Environment.ProcessId;

		public IEnumerable<AbstractStep>? Result { get; private set; }

		private Task OnRecorderActionsAsync(RecorderActionsMessage message) => Dispatcher.InvokeAsync(() =>
		{
			var steps = new List<AbstractStep>();
			foreach (var action in message.Actions.Where(a => a.RecorderMode == _recorder.Mode))
				if (_converter.TryConvert(action, out var step))
					steps.Add(step);

			Result = steps;
			Close();
		}).Task;

		private async Task ServeAsync()
		{
			try
			{
				await using var pipe = new NamedPipeServerStream(PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
				StartRecorderApplication();
				await pipe.WaitForConnectionAsync(_closing.Token);
				using var rpc = JsonRpc.Attach(pipe, new RpcServer(this));
				await rpc.Completion.WaitAsync(_closing.Token);
			}
			catch (OperationCanceledException)
			{
			}
		}

		private void StartRecorderApplication()
		{
			var options = new RecorderApplicationOptions { StartupAppMode = AppRunMode.Recorder, StartupRecorderPickerMode = _recorder.Mode };
			var info = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "EVVIVIO.Recorder.Desktop.exe"));
			info.ArgumentList.Add(new RecorderApplicationOptionsJsonSerializer().Serialize(options));
			info.ArgumentList.Add(PipeName);
			Process.Start(info)?.Dispose();
		}

		/// <summary>The only methods the recorder may call.</summary>
		private sealed class RpcServer(RecorderWindow window) : IRecorderRpcServer
		{
			public Task SendRecorderActionsAsync(RecorderActionsMessage message, CancellationToken cancellationToken = default) =>
				window.OnRecorderActionsAsync(message);

			public void Dispose()
			{
			}
		}
	}
}

namespace Recorder.Recorders
{
	/// <summary>Records desktop actions (the steps are desktop activities).</summary>
	public class ScreenRecorder : IRecorder
	{
		public RecorderOrPickerMode Mode => RecorderOrPickerMode.DesktopRPA;
	}

	/// <summary>Records browser actions (the steps are web activities).</summary>
	public class WebRecorder : IRecorder
	{
		public RecorderOrPickerMode Mode => RecorderOrPickerMode.WebAutomation;
	}
}
