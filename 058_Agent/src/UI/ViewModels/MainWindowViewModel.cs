/*
 * Drives the agent's main window and tray icon from the transporter's connection state. The
 * constructor wires everything: connection status is mirrored into ConnectionStatus on the UI
 * thread, status and robot activity repaint the tray icon, and that status enables Connect,
 * CancelConnect and Disconnect. While AutoConnect is on, a Disconnected event triggers a reconnect
 * after five seconds. Settings are saved on every change while the view is activated.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Resources;
using Agent.Core;
using Agent.Logging;
using Agent.Properties;
using Agent.Settings;
using Agent.UI.Extensions;
using Agent.UI.Views;
using VALVINOR.Extensions;
using Connector.Communication.MasterApi.Extensions;
using DynamicData.Binding;
using H.NotifyIcon;
using Microsoft.AspNetCore.SignalR.Client;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Agent.UI.ViewModels;

public partial class MainWindowViewModel : ReactiveObject, IActivatableViewModel
{
	private readonly Transporter _transporter;
	private readonly TaskbarIcon _notifyIcon;
	private readonly AgentConnectionFactory _agentConnectionFactory;

	public ViewModelActivator Activator { get; } = new();

	public string AgentVersion { get; } = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly()
		.Location).ProductVersion;

	public Interaction<Unit, Unit> OpenSettingsWindowInteraction { get; } = new();

	public Interaction<Unit, bool> CloseApplicationIneraction { get; } = new();

	public MainWindowViewModel(Transporter transporter, IConnectionSettings? connectionSettings,
		AgentConnectionFactory agentConnectionFactory)
	{
		// A UserSettings instance is reused as is; any other implementation is converted.
		if (connectionSettings is UserSettings settings) UserSettings = settings;
		else UserSettings = UserSettings.CreateFromIConnectionSettings(connectionSettings);

		// Needs Application.Current and this resource to exist when the view model is built.
		_notifyIcon = (TaskbarIcon)Application.Current.FindResource("NotifyIcon");
		_transporter = transporter ?? throw new ArgumentNullException(nameof(transporter));
		_agentConnectionFactory = agentConnectionFactory ?? throw new ArgumentNullException(nameof(agentConnectionFactory));

		LogViewModel = new LogViewModel();
		_transporter.WhenAnyValue(x => x.ConnectionStatus)
			.ToPropertyEx(this, x => x.ConnectionStatus, scheduler: RxApp.MainThreadScheduler);
		// Both values trigger a refresh, but only the robot flag is passed on; UpdateStatusIcon
		// reads ConnectionStatus itself.
		_transporter
			.WhenAnyValue(x => x.ConnectionStatus, x => x.IsRobotRunning, (_, isRobotRunning) => isRobotRunning)
			.ObserveOn(RxApp.MainThreadScheduler)
			.Subscribe(UpdateStatusIcon);
		// TakeUntil stops waiting for the attempt once CancelConnect runs. Example: Disconnected,
		// a valid master URL and IdIncorrect false enable the command; any other status disables
		// it.
		Connect = ReactiveCommand.CreateFromObservable(() => Observable
			.StartAsync(ct =>
			{
				// Set on each execution, so URL or UID edits apply to the next attempt.
				_agentConnectionFactory.SetConnectionUrl(UserSettings.ConnectionUrl);
				_agentConnectionFactory.SetAgentUid(UserSettings.AgentUid);

				return _transporter.ConnectMasterAsync(ct);
			})
			.TakeUntil(CancelConnect), this
			.WhenAnyValue(x => x.ConnectionStatus, x => x.UserSettings.ConnectionUrl, x => x.IdIncorrect,
				(status, url, idIncorrect) => status == HubConnectionState.Disconnected && url.IsValidMasterUrl() &&
				                              !idIncorrect));
		// Has no body; its executions are only the stop signal for Connect.
		CancelConnect = ReactiveCommand.Create(
			() => { },
			this.WhenAnyValue(x => x.ConnectionStatus)
				.Select(status => status == HubConnectionState.Connecting));

		Disconnect = ReactiveCommand.Create(() => { _transporter.DisconnectMasterAsync(); }, this
			.WhenAnyValue(x => x.ConnectionStatus)
			.Select(status => status is HubConnectionState.Connected or HubConnectionState.Reconnecting));

		// Switch keeps only the inner stream for the latest AutoConnect value: off subscribes to
		// PersistSettings(), on subscribes to the exceptions of Connect and Disconnect, dropping
		// the previous inner stream.
		this.WhenAnyValue(x => x.UserSettings.AutoConnect)
			.Where(autoConnect => !autoConnect)
			.Select(_ => PersistSettings())
			.Merge(this.WhenAnyValue(x => x.UserSettings.AutoConnect)
				.Where(autoConnect => autoConnect)
				.Select(_ => Connect.ThrownExceptions.Merge(Disconnect.ThrownExceptions).Select(ex => Unit.Default)))
			.Switch()
			.Subscribe();

		// While AutoConnect is on, each Disconnected event runs Connect five seconds later, if
		// AutoConnect is still on then; turning it off switches to a never-firing stream, which
		// unsubscribes from the event.
		this.WhenAnyValue(x => x.UserSettings.AutoConnect)
			.Where(autoConnect => autoConnect)
			.Select(_ => Observable.FromEventPattern(
				args => _transporter.Disconnected += args,
				args => _transporter.Disconnected -= args))
			.Merge(this.WhenAnyValue(x => x.UserSettings.AutoConnect)
				.Where(autoConnect => !autoConnect)
				.Select(_ => Observable.Never<EventPattern<object>>()))
			.Switch()
			.Delay(TimeSpan.FromSeconds(5), RxApp.TaskpoolScheduler)
			.WithLatestFrom(this.WhenAnyValue(x => x.UserSettings.AutoConnect),
				(_, shouldAutoConnect) => shouldAutoConnect)
			.Where(shouldAutoConnect => shouldAutoConnect)
			.Select(_ => Unit.Default)
			.InvokeCommand(this, x => x.Connect);

		// Only the UserSettings object current at activation is watched, and the subscription ends
		// on deactivation; OpenSettingsWindow stays null until first activation.
		this.WhenActivated(d =>
		{
			UserSettings.WhenAnyPropertyChanged()
				.WhereNotNull()
				.Subscribe(_ => AgentSettings.SaveUserSettings(UserSettings))
				.DisposeWith(d);
			OpenSettingsWindow = ReactiveCommand.CreateFromTask(OpenSettingsAsync);
		});

		// Startup connect follows the incoming settings, not UserSettings; only a five-second
		// timeout is logged here.
		if (connectionSettings?.AutoConnect == true)
			Connect.Execute()
				.Timeout(TimeSpan.FromSeconds(5), RxApp.MainThreadScheduler)
				.Subscribe(_ => { }, ex =>
				{
					if (ex is TimeoutException)
						AgentLogger.Error(Resources.Settings_AutoConnectTimeout);
				});

		CloseCommand = ReactiveCommand.CreateFromTask(Close);
	}


	public LogViewModel LogViewModel { get; }

	[Reactive] public UserSettings UserSettings { get; set; }

	[Reactive] public bool IdIncorrect { get; set; } = false;

	[ObservableAsProperty] public HubConnectionState ConnectionStatus { get; }

	public ReactiveCommand<Unit, Unit> Connect { get; }
	public ReactiveCommand<Unit, Unit> CancelConnect { get; }
	public ReactiveCommand<Unit, Unit> Disconnect { get; }
	public ReactiveCommand<Unit, Unit> OpenSettingsWindow { get; set; }
	public ReactiveCommand<Unit, Unit> CloseCommand { get; set; }

        /// <summary>
        /// Joins each exception message in the inner chain; outer "A" wrapping "B" gives "A",
        /// newline, "--&gt; B".
        /// </summary>
        private static string GetExceptionFullMessage(System.Exception ex)
        {
            var fullMessage = new System.Text.StringBuilder(ex.Message);
            ex = ex.InnerException;
            while (ex != null)
            {
                fullMessage.AppendLine().Append("--> ").Append(ex.Message);
                ex = ex.InnerException;
            }

            return fullMessage.ToString();
        }

        private async Task OpenSettingsAsync()
	{
		await OpenSettingsWindowInteraction.Handle(Unit.Default);
	}

	private void UpdateStatusIcon(bool isRobotRunning)
	{
		// A running robot overrides the connection-state icon.
		Application.Current.Dispatcher.Invoke(() =>
		{
			if (isRobotRunning)
			{
				_notifyIcon.Icon = IconExtensions.GetRunningIcon(Resources.Logo);
				_notifyIcon.ToolTipText = Resources.SettingsWindow_NotifyIcon_ToolTip_TaskIsExecuting;
			}
			else
			{
				// Connecting and Reconnecting share one icon; the tooltip is the enum name, e.g.
				// "Connected".
				_notifyIcon.Icon = ConnectionStatus switch
				{
					HubConnectionState.Connected => IconExtensions.GetConnectedIcon(Resources.Logo),
					HubConnectionState.Connecting => IconExtensions.GetConnectingAndReconnectingIcon(Resources.Logo),
					HubConnectionState.Disconnected => IconExtensions.GetDisconnectedIcon(Resources.Logo),
					HubConnectionState.Reconnecting => IconExtensions.GetConnectingAndReconnectingIcon(Resources.Logo),
					_ => throw new ArgumentOutOfRangeException(nameof(ConnectionStatus))
				};
				_notifyIcon.ToolTipText = ConnectionStatus.ToString();
			}
		});
	}

	private async Task Close()
	{
		// Shuts down only if the handler answers true.
		var shouldClose = await CloseApplicationIneraction.Handle(Unit.Default);

		if (shouldClose) Application.Current.Shutdown();
	}
}
