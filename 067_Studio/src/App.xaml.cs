/*
 * Loads settings, builds the dependency-injection container and registers services with Splat,
 * then wires every clipboard, process, message-box and dialog interaction to a concrete WPF
 * handler. OnStartup runs after the constructor and resolves the main window and other services
 * through Locator, so it relies on the registrations made here. Message handlers marshal onto
 * RxApp.MainThreadScheduler so view models can raise them from any thread, while the confirmation
 * handlers run on the caller's thread. Unhandled dispatcher exceptions are logged first. Some are
 * then swallowed; the rest offer the user a prefilled support e-mail before the application goes
 * down.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Activities.Desktop.Core;
using Activities.Interactive;
using VALVINOR.Core;
using VALVINOR.Core.Excel;
using VALVINOR.Core.ScriptEnvironment;
using VALVINOR.Engine;
using VALVINOR.Engine.Helper;
using VALVINOR.Extensions;
using VALVINOR.Master;
using VALVINOR.Master.Projects;
using Desktop.Core.Extensions;
using GPT.Core;
using Images.Core.Extensions;
using KeyboardLayouts;
using Microsoft.Extensions.DependencyInjection;
using Runner.Core.Services;
using ObsaNex.Assemblies;
using ObsaNex.Helpers.Extensions;
using ObsaNex.Helpers.Pipes.Services;
using ObsaNex.Nuget;
using QLicense;
using Recorder.UIElementTracking;
using ReactiveUI;
using Splat;
using Splat.Microsoft.Extensions.DependencyInjection;
using Studio.Assistive;
using Studio.DI;
using Studio.Extensions;
using Studio.GPT;
using Studio.GPT.FileHelperPro;
using Studio.GPT.JsonProvider;
using Studio.GPT.Serializer;
using Studio.Interactions;
using Studio.LocalizationUI;
using Studio.MasterServer;
using Studio.Notifications;
using Studio.Notifications.Handlers;
using Studio.Project;
using Studio.Project.Extensions;
using Studio.Project.Helpers;
using Studio.Reactive;
using Studio.Settings;
using Studio.SolutionGenerator;
using Studio.ViewModels;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using Studio.Views;
using UI.Windows;

namespace Studio
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App
	{
		/// <summary>
		/// Compared with COMException.ErrorCode in TryManipulateClipboardIgnoringOpeningException;
		/// only a COM failure with exactly this code becomes a notification, and every other
		/// exception still propagates.
		/// </summary>
		private const int ClipboardCantOpenErrorCode = -2147221040;

		/// <summary>
		/// The UI thread
		/// </summary>
		internal SynchronizationContext UiThread { get; private set; }

		/// <summary>
		/// Created with the App instance; ConfigureServices registers this same object as the
		/// IStudioNotificationManager singleton, so the container hands out this instance rather
		/// than building a new one.
		/// </summary>
		private StudioNotificationManager StudioNotificationManager { get; } = new();

		public delegate IViewFor PropertyViewResolver(string contract);

		/// <summary>
		/// Looked up in application resources on every access; a missing key gives null and a
		/// non-Style value throws InvalidCastException.
		/// </summary>
		internal static Style StudioWindowStyle => (Style)Current.Resources["StudioWindowStyle"];

		internal static Style StudioDialogStyle => (Style)Current.Resources["StudioDialogStyle"];

		public App()
		{
			// The success flag is ignored; whatever instance TryLoad outputs is registered below
			// as the singleton behind several settings interfaces.
			ApplicationSettings.TryLoad(out var settings);

			// The container is built once, so singletons registered in ConfigureServices live for
			// the whole application.
			var serviceProvider = ConfigureServices(settings).BuildServiceProvider();
			// The static global is assigned before any handler below can run, so background code
			// that reads it sees the container's instance.
			MasterConnection.GlobalConnection = serviceProvider.GetRequiredService<IMasterConnection>();
			RegisterSplat(serviceProvider);

			// In each clipboard handler the output is set in the finally action, so the caller
			// always gets a reply even when the clipboard is locked. Only the locked-clipboard COM
			// error is absorbed; other exceptions escape after SetOutput has run.
			SystemInteractions.CopyText.RegisterHandler(
				interaction =>
				{
					TryManipulateClipboardIgnoringOpeningException(() =>
					{
						Clipboard.SetText(interaction.Input);
					}, () =>
					{
						interaction.SetOutput(Unit.Default);
					});
				});

			SystemInteractions.ClipboardContainsData.RegisterHandler(
				interaction =>
				{
					// Stays false when the clipboard cannot be opened, so a locked clipboard reads
					// as "no data".
					bool contains = false;
					TryManipulateClipboardIgnoringOpeningException(() =>
					{
						contains = Clipboard.ContainsData(interaction.Input);
					}, () =>
					{
						interaction.SetOutput(contains);
					});
				});

			SystemInteractions.GetClipboardData.RegisterHandler(
				interaction =>
				{
					// Stays null when the clipboard cannot be opened.
					object data = default;
					TryManipulateClipboardIgnoringOpeningException(() =>
					{
						data = Clipboard.GetData(interaction.Input);
					}, () =>
					{
						interaction.SetOutput(data);
					});
				});

			SystemInteractions.GetClipboardText.RegisterHandler(
				interaction =>
				{
					string data = default;

					TryManipulateClipboardIgnoringOpeningException(() =>
				   {
					   data = Clipboard.GetText();
				   }, () =>
					{
						interaction.SetOutput(data);
					});
				});

			SystemInteractions.SetClipboardData.RegisterHandler(
				async interaction =>
				{
					var (format, data) = interaction.Input;

					TryManipulateClipboardIgnoringOpeningException(() =>
					{
						Clipboard.SetData(format, data);
					}, () =>
					{
						interaction.SetOutput(Unit.Default);
					});
				});

			// Starts another process from the executable named after this assembly, passing the
			// input wrapped in quotes so a path with spaces stays one argument.
			SystemInteractions.OpenInNewStudioWindow.RegisterHandler(
				interaction =>
				{
					var info = new ProcessStartInfo
					{
						FileName = typeof(App).Assembly.GetName().Name + ".exe",
						Arguments = "\"" + interaction.Input + "\"",
					};

					Process.Start(info);

					// Replies as soon as the process starts; it does not wait for the new window
					// or for that process to exit.
					interaction.SetOutput(Unit.Default);
				});

			// Observable.Start runs the box on the UI scheduler and completes after the user
			// closes it, so whoever awaits Handle resumes only then.
			MessageInteractions.Information.RegisterHandler(interaction =>
				Observable.Start(() =>
				{
					MessageBoxes.Show(MainWindow, interaction.Input, string.Empty);
					interaction.SetOutput(Unit.Default);
				}, RxApp.MainThreadScheduler)
			);

			MessageInteractions.Error.RegisterHandler(interaction =>
				Observable.Start(() =>
				{
					string header;
					string message;
					// A FileLoadException gets a localized title and only its own message; any
					// other exception gets the generic "Error" header with its full message.
					if (interaction.Input is FileLoadException)
					{
						header = Messages.MessageBox_OpenScriptFileException_Title;
						message = string.Format(Messages.MessageBox_RuntimerException_BodyStart, interaction.Input.Message);
					}
					else
					{
						header = "Error";
						message = interaction.Input.GetFullMessage();
					}

					MessageBoxes.ShowError(MainWindow, message, header);
					interaction.SetOutput(Unit.Default);
				}, RxApp.MainThreadScheduler)
			);

			MessageInteractions.UnhandledObservableError.RegisterHandler(interaction =>
				Observable.Start(() =>
				{
					MessageBoxes.ShowError(MessageBoxButton.OK, interaction.Input, "Studio");
					interaction.SetOutput(Unit.Default);
				}, RxApp.MainThreadScheduler)
			);

			MessageInteractions.FileSaveError.RegisterHandler(interaction =>
				Observable.Start(() =>
				{
					MessageBoxes.Show(
						MainWindow,
						string.Format(Messages.MessageBox_FileSaveError_MessageFormat, interaction.Input.Message),
						Messages.MessageBox_FileSaveError_Caption);

					interaction.SetOutput(Unit.Default);
				}, RxApp.MainThreadScheduler)
			);

			MessageInteractions.MasterBackgroundConnectionError.RegisterHandler(interaction =>
				Observable.Start(() =>
				{
					// Arms are tried in order, so every IOException subtype, for example
					// FileNotFoundException, also maps to the read-error text; anything else shows
					// its own message.
					var message = interaction.Input switch
					{
						CryptographicException => Messages.MessageBox_MasterConnection_DecryptError,
						IOException => Messages.MessageBox_MasterConnection_ReadError,
						_ => interaction.Input.Message,
					};

					MessageBoxes.ShowError(
						MainWindow,
						message,
						Messages.MessageBox_MasterConnection_Title);

					interaction.SetOutput(Unit.Default);
				}, RxApp.MainThreadScheduler)
			);

			MessageInteractions.MasterProjectUploadError.RegisterHandler(interaction =>
				Observable.Start(() =>
				{
					Exception exception = interaction.Input;

					// Prefers the inner exception's message, going down one level only; with no
					// inner exception the outer message is used.
					MessageBoxes.ShowError(MainWindow, MessageBoxButton.OK, string.Format(Messages.MessageBox_MasterUpload_ErrorMessageFormat, (exception.InnerException ?? exception).Message), Messages.MessageBox_MasterUpload_ErrorTitle);

					interaction.SetOutput(Unit.Default);
				}, RxApp.MainThreadScheduler)
			);

			MessageInteractions.MasterProjectGetInfoError.RegisterHandler(interaction =>
				Observable.Start(() =>
				{
					Exception exception = interaction.Input;

					// Same pattern as the upload handler: one level of inner exception, with the
					// get-info message format.
					MessageBoxes.ShowError(MainWindow, MessageBoxButton.OK, string.Format(Messages.MessageBox_MasterGetProjectInfo_ErrorMessageFormat, (exception.InnerException ?? exception).Message), Messages.MessageBox_MasterUpload_ErrorTitle);

					interaction.SetOutput(Unit.Default);
				}, RxApp.MainThreadScheduler)
			);

			MessageInteractions.CompetitiveLicenseError.RegisterHandler(interaction =>
			{
				// License validation runs on the calling thread before switching to the UI thread.
				// An Ok status picks the local-license hint; any other status, or a null result
				// (the property pattern does not match null), picks the demo hint.
				var localLicenseStatusMessage = Validate.ValidateLicenseByPath() switch
				{
					{ Status: LicenseStatus.Ok } => Messages.MessageBox_NoCompetitiveLicense_UseLocal,
					_ => Messages.MessageBox_NoCompetitiveLicense_UseDemo,
				};

				return Observable.Start(() =>
				{
					MessageBoxes.ShowError(MainWindow, MessageBoxButton.OK, interaction.Input.Message + " " + localLicenseStatusMessage, string.Empty);

					interaction.SetOutput(Unit.Default);
				}, RxApp.MainThreadScheduler);
			}
			);

			// The confirmation handlers call MessageBox directly on the raising thread without
			// Observable.Start. ConvertToBool maps Yes to true, No to false and Cancel to null, so
			// callers can tell "don't save" from "abort".
			MessageInteractions.ConfirmSaveProjectChanges.RegisterHandler(interaction =>
			{
				var result = MessageBoxes.Show(
					MainWindow,
					Messages.MessageBox_MainWindowClosing,
					UIElements.MessageBoxes_ConfirmAction,
					MessageBoxButton.YesNoCancel);

				interaction.SetOutput(ConvertToBool(result));
			});

			MessageInteractions.ConfirmOpeningTemporaryFile.RegisterHandler(interaction =>
			{
				var result = MessageBoxes.Show(
					MainWindow,
					string.Format(Messages.MessageBox_TempFilesExists, interaction.Input),
					UIElements.MessageBoxes_ConfirmAction,
					MessageBoxButton.YesNoCancel);

				interaction.SetOutput(ConvertToBool(result));
			});

			MessageInteractions.ConfirmOpeningTemporaryFiles.RegisterHandler(interaction =>
			{
				var result = MessageBoxes.Show(
					MainWindow,
					string.Format(Messages.MessageBox_TempFilesExists, string.Join("," + Environment.NewLine, interaction.Input)),
					UIElements.MessageBoxes_ConfirmAction,
					MessageBoxButton.YesNoCancel);

				interaction.SetOutput(ConvertToBool(result));
			});

			// With OKCancel the result is true for OK or null for Cancel; false never occurs here.
			MessageInteractions.ConfirmLayoutReset.RegisterHandler(interaction =>
			{
				var result = MessageBoxes.Show(
					MainWindow,
					string.Format(Messages.MessageBox_ConfirmLayoutReset),
					UIElements.MessageBoxes_ConfirmAction,
					MessageBoxButton.OKCancel);

				interaction.SetOutput(ConvertToBool(result));
			});

			DialogInteractions.ShowDialogInteraction.RegisterHandler(interaction =>
				Observable.Start(() =>
				{
					// Resolves whatever service is registered for the requested Type. The
					// null-forgiving operator only silences the compiler, so a non-Window result
					// becomes null and fails on the Owner assignment.
					var window = (Locator.Current.GetService(interaction.Input) as Window)!;
					window.Owner = MainWindow;
					window.ShowDialog();
					interaction.SetOutput(Unit.Default);
				}, RxApp.MainThreadScheduler)
			);

			DialogInteractions.ShowActivationDialog.RegisterHandler(interaction =>
				Observable.Start(
					() =>
					{
						// ShowDialog returns bool?; a null result is reported as false, so the
						// caller only sees true or false.
						var result = new ActivationWindow
						{
							ViewModel = interaction.Input,
							Owner = MainWindow,
							WindowStartupLocation = WindowStartupLocation.CenterOwner,
							WindowStyle = WindowStyle.ToolWindow,
							ResizeMode = ResizeMode.CanResizeWithGrip,
							Height = 467,
							Width = 800,
							ShowInTaskbar = true,
						}.ShowDialog();

						interaction.SetOutput(result ?? false);
					},
					RxApp.MainThreadScheduler));
		}

		/// <summary>
		/// Any result other than Yes, OK, No or Cancel (for example None) throws instead of being
		/// guessed.
		/// </summary>
		private static bool? ConvertToBool(MessageBoxResult result)
		{
			switch (result)
			{
				case MessageBoxResult.Yes:
				case MessageBoxResult.OK:
					return true;
				case MessageBoxResult.No:
					return false;
				case MessageBoxResult.Cancel:
					return null;
				default:
					throw new ArgumentOutOfRangeException(nameof(result));
			}
		}

		/// <summary>
		/// Registers singletons and transients and returns the collection unbuilt; the constructor
		/// builds the provider. Order matters only where a later extension call reads earlier
		/// registrations.
		/// </summary>
		private IServiceCollection ConfigureServices(ApplicationSettings settings)
		{
			var services = new ServiceCollection();

			// One instance is registered as both IRunModeGetter and IRunModeSetter, so a mode set
			// through one interface is read back through the other.
			var scriptVariantEnvironment = new ScriptVariantEnvironment();
			services.AddSingleton<IApplicationSettings>(_ => settings);
			services.AddSingleton<IGlobalSettingsService, GlobalSettingsService>();
			services.AddSingleton<IMasterConnection>(_ => UserConnection.Instance);
			services.AddSingleton<IMasterProjects>(_ => UserConnection.Instance);
			services.AddSingleton<WebHostMessageSocketService>();
			// The three interfaces forward to the single concrete WebHostMessageSocketService
			// registration, so they share one socket service instance.
			services.AddSingleton<IWebHostMessageService>(provider => provider.GetRequiredService<WebHostMessageSocketService>());
			services.AddSingleton<IWebHostBindCommand>(provider => provider.GetRequiredService<WebHostMessageSocketService>());
			services.AddSingleton<IWebHostInstanceMessageService>(provider => provider.GetRequiredService<WebHostMessageSocketService>());
			services.AddSingleton<ObsaNex.Nuget.IHttpClientService, ObsaNex.Nuget.HttpClientService>();
			services.AddSingleton<INugetIconService, NugetIconService>();
			services.AddSingleton<INugetService, NugetOrgService>();
			services.AddSingleton<ILocalDependencyService, LocalDependencyService>();
			services.AddSingleton<IScriptTemplateManager, ScriptTemplateManager>();
			services.AddSingleton<IGptJsonProvider, GptJsonProvider>();
			services.AddSingleton<IProjectTemplateManager, ProjectTemplateManager>();
			services.AddSingleton<IGptSerializer, GptSerializer>();
			services.AddSingleton<ILayoutSerializer, LayoutSerializer>();
			services.AddSingleton<IAssemblyLoadContextService, AssemblyLoadContextService>();
			services.AddSingleton<IRoslynPadHostProvider, RoslynPadHostProvider>();
			services.AddSingleton<IKeyboardLayoutsWorker, WindowsKeyboardLayoutsWorker>();
			services.AddSingleton<IStudioNotificationHandlerContainer, StudioNotificationHandlerContainer>();
			services.AddSingleton<IRunModeGetter>(scriptVariantEnvironment);
			services.AddSingleton<IRunModeSetter>(scriptVariantEnvironment);
			services.AddSingleton<IHighliter, ElementHighlighter>();
			// The same settings object backs IApplicationSettings, IDebugHighliteInfo and
			// IUiSettings, so a change through one is seen through all.
			services.AddSingleton<IDebugHighliteInfo>(_ => settings);
			services.AddSingleton<UI.Interfaces.IUiSettings>(_ => settings);
			services.AddSingleton<IStudioNotificationManager>(_ => StudioNotificationManager);
			services.AddSingleton(TimeProvider.System);
			services.AddSingleton<IEventService, EventService>();
			services.AddSingleton<IExcelActivityHelper, Activities.CommonExcel.ExternalExcelActivityHelper>();
			services.AddSingleton<IGptEngineProvider>(GptEngineConfigurator.Instance);
			services.AddSingleton<PropertyViewLocator>();

			// Registration of messages from BackgroundRuntime
			services.AddSingleton<IMessage<Activities.Interactive.MessageBox>, Interactive.WPF.MessageBox>();
			services.AddSingleton<IMessage<Activities.Interactive.InputBox>, Interactive.WPF.InputBox>();

			services.RegisterScriptDocumentViewCollection();
			services.RegisterScriptVisualStateManager();
			services.RegisterStudioPlatformOptions();
			services.RegisterFeatureFlags();
			services.RegisterSolutionGenerator();
			services.RegisterFileSystem();
			services.RegisterNotificationHandlerContainer();
			services.RegisterClipBoardListener();

			// Transient: every resolution creates a fresh view model, while MainWindow below is a
			// singleton.
			services.AddTransient<DependencyManagerViewModel>();
			services.AddTransient<NugetManagerViewModel>();
			services.AddTransient<RestorePackageViewModel>();
			services.AddTransient<MainViewModel>();

			services.AddSingleton<MainWindow>();
			services.RegisterPropertyViews();
			services.RegisterMVVM(typeof(App).Assembly);
			services.UseEvvivioStudioMicrosoftDependencyResolver();

			return services;
		}

		/// <summary>
		/// Registers platform services on Splat's mutable locator and defers the serializer and
		/// visual providers until activities have been reloaded. It returns the provider it was
		/// given unchanged.
		/// </summary>
		private IServiceProvider RegisterSplat(IServiceProvider serviceProvider)
		{
			Locator.CurrentMutable
				.RegisterFingerprint()
				.RegisterFileSystem()
				.RegisterXdo()
				.RegisterBlockInputProvider()
				.RegisterKeyboardEmulator()
				.RegisterMouseEmulator()
				.RegisterVirtualScreen()
				.RegisterImageMatcher()
				.RegisterProcessFunctions()
				.RegisterViewsForViewModels(typeof(App).Assembly);

			DependencyViewResolverExtensions.RegisterViewsBasedOnFeatureFlags();
			ActivityManager.Reloaded += OnActivityManagerReloaded;

			return serviceProvider;
		}

		private static void OnActivityManagerReloaded(object sender, EventArgs args)
		{
			// Unsubscribes first, so the registrations below happen once even if Reloaded fires
			// again later.
			ActivityManager.Reloaded -= OnActivityManagerReloaded;
			Locator.CurrentMutable
				.RegisterObjectSerializer()
				.RegisterVisualProviders(AppDomain.CurrentDomain);
		}

		/// <summary>
		/// Runs tryAction and always runs finallyAction afterwards: after success, after the
		/// absorbed locked-clipboard error, and also when any other exception is propagating.
		/// </summary>
		private static void TryManipulateClipboardIgnoringOpeningException(Action tryAction, Action finallyAction)
		{
			try
			{
				tryAction();
			}
			catch (COMException ex) when (ex.ErrorCode == ClipboardCantOpenErrorCode)
			{
				// A fixed notification id is used for every clipboard failure.
				var notification = new StudioNotification(StudioNotificationGuids.ClipboardError)
				{
					Type = StudioNotificationType.Error,
					Message = Messages.StudioNotification_ClipboardError,
				};

				Locator.Current.GetRequiredService<IStudioNotificationManager>().Push(notification);
			}

			finally
			{
				finallyAction();
			}
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			// The Language setting is cast to an int and used as a culture identifier. It is set
			// before any window is created so localized resources resolve in that language.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo((int)ApplicationSettings.Default.Language);
			base.OnStartup(e);
			DispatcherUnhandledException += App_DispatcherUnhandledException;

			// Captured after base.OnStartup, on the UI thread, so later code can post work back to
			// it.
			UiThread = SynchronizationContext.Current;

			// The window is shown before the connection attempt starts. Task.Run keeps
			// ConnectAsync off the UI thread; a FileNotFoundException (for example, no stored
			// credentials) ends the sequence quietly, and any other error goes to the
			// MasterBackgroundConnectionError handler.
			MakeMainWindow().Show();
			// Auto-connect (the connect panel keeps the credentials while it is set): connect in the background; no stored credentials, no connection.
			Observable.FromAsync(() => Task.Run(() => UserConnection.Instance.ConnectAsync(MasterCredentialManager.LoadCredentials())))
				.Catch((FileNotFoundException _) => Observable.Empty<Unit>())
				.Catch((Exception error) => MessageInteractions.MasterBackgroundConnectionError.Handle(error)).Subscribe();

			// Assembly resolution is hooked only here, after the main window exists; loads that
			// fail earlier do not reach this resolver.
			var assemblyLoadContextService = Locator.Current.GetRequiredService<IAssemblyLoadContextService>();
			AppDomain.CurrentDomain.AssemblyResolve += assemblyLoadContextService.AssemblyResolver;
		}

		/// <summary>
		/// Also assigns Application.MainWindow, which the interaction handlers above use as the
		/// owner of their boxes and dialogs.
		/// </summary>
		private Window MakeMainWindow()
		{
			var mainWindow = Locator.Current.GetRequiredService<MainWindow>();
			mainWindow.ViewModel = Locator.Current.GetRequiredService<MainViewModel>();
			MainWindow = mainWindow;
			return mainWindow;
		}

		/// <summary>
		/// Every exception is logged first. NonFatalException shows its details and is marked
		/// handled; anything whose text mentions RoslynPad is handled silently. Everything else
		/// leaves Handled false, so WPF's default unhandled-exception behaviour applies after the
		/// dialog.
		/// </summary>
		private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			LogError("StudioLogger", e.Exception.Message, e.Exception);
			// 3000 is only the initial capacity; the builder grows as needed. Its content goes
			// into the mail body, not the dialog.
			var messageBuilder = new StringBuilder(3000);
			messageBuilder.AppendLine(e.Exception.GetFullMessage());
			if (e.Exception is NonFatalException)
			{
				MessageBoxes.ShowError(MainWindow, e.Exception.InnerException?.ToString(), e.Exception.Message);
				e.Handled = true;
				return;
			}

			if (e.Exception.ToString().Contains(nameof(RoslynPad)))
			{
				e.Handled = true;
				return;
			}

			// Each loader exception adds its message, plus the fusion log when a
			// FileNotFoundException carries one, followed by a blank separator line.
			if (e.Exception is ReflectionTypeLoadException ex)
			{
				foreach (var exSub in ex.LoaderExceptions)
				{
					messageBuilder.AppendLine(exSub.Message);
					if (exSub is FileNotFoundException exFileNotFound)
					{
						if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
						{
							messageBuilder.AppendLine("Fusion Log:");
							messageBuilder.AppendLine(exFileNotFound.FusionLog);
						}
					}

					messageBuilder.AppendLine();
				}
			}

			messageBuilder.AppendLine(e.Exception.StackTrace);

			// Passing null shows the box without an owner. The dialog shows only the full message;
			// the stack trace and loader details reach the user only through the mail body.
			var msgBoxResult = MessageBoxes.ShowError(null, MessageBoxButton.YesNo, Messages.MessageBox_StudioFatalError_Message_Start 
			                                                                              + " " 
			                                                                              + e.Exception.GetFullMessage()
			                                                                              + Environment.NewLine
			                                                                              + Environment.NewLine
			                                                                              + Messages.MessageBox_StudioFatalError_Message_End, "Fatal error");
			// Only Yes opens the mail client; No simply lets the default handling continue.
			if (msgBoxResult == MessageBoxResult.Yes)
			{
				try
				{
					// Validation, building the link and starting the mail handler all sit inside
					// this try, and any failure is silently dropped.
					var licenseInfo = Validate.ValidateLicenseByPath();
					// The body lists the OS caption, the product version of the executing assembly
					// and the license type, or "Demo" when the validation result has no Entity,
					// followed by the collected error text.
					var url = $"mailto:support@vendor.example?Subject={Uri.EscapeUriString("Studio error description")}&Body={Uri.EscapeUriString("Добрый день!" + Environment.NewLine + Environment.NewLine + "<Опишите действия, которые привели к ошибке>" + Environment.NewLine + Environment.NewLine
					                                                                                                                      + Environment.NewLine + Environment.NewLine
					                                                                                                                      + "Техническая информация:" + Environment.NewLine + Environment.NewLine
					                                                                                                                      + $"OS: {GetOSFriendlyName()}" + Environment.NewLine
					                                                                                                                      + $"EVVIVIO Studio Version: {FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion}" + Environment.NewLine
					                                                                                                                      + $"EVVIVIO License: {licenseInfo.Entity?.LicenseType.ToString() ?? "Demo"}" + Environment.NewLine + Environment.NewLine
					                                                                                                                      + "Описание ошибки: " + Environment.NewLine + messageBuilder)}";
					ProcessHelper.StartAndDispose(url);
				}

				catch
				{
				}
			}
		}

		/// <summary>
		/// Queries WMI for the OS Caption and returns the first result; with no result it returns
		/// an empty string.
		/// </summary>
		public static string GetOSFriendlyName()
		{
			var osName = string.Empty;

			using (var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
			{
				foreach (var os in searcher.Get())
				{
					osName = os["Caption"].ToString();
					break;
				}
			}

			return osName;
		}

		private static void LogError(string loggerName, string logMessage, Exception ex)
		{
			// Gets the logger by name on every call, then writes the exception and message at
			// Error level.
			var logger = NLog.LogManager.GetLogger(loggerName);
			logger.Log(NLog.LogLevel.Error, ex, logMessage);
		}
	}
}
