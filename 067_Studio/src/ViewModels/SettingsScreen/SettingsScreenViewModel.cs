using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using PluginInstaller.InstallableExtension;
using PluginInstaller.ViewModels;
using ReactiveUI;
using Studio.Assistive;
using Studio.Interactions;
using Studio.Settings;
using VALVINOR.Engine.Enums;

namespace Studio.ViewModels.SettingsScreen
{
	/// <summary>
	/// The settings panel of the main window (shown while IsShowed). Every change is written to the application
	/// settings and saved at once, which raises SettingsUpdated for the views that follow them.
	/// </summary>
	public class SettingsScreenViewModel : ReactiveObject
	{
		private readonly ApplicationSettings _settings;
		private bool _isShowed;

		public SettingsScreenViewModel(ApplicationSettings settings, ILayoutSerializer layoutSerializer)
		{
			_settings = settings;

			GoogleChromeExtensionVM = new ExtensionViewModel(ExtensionTypes.Chrome);
			MozillaFirefoxExtensionVM = new ExtensionViewModel(ExtensionTypes.Firefox);
			YandexBrowserExtensionVM = new ExtensionViewModel(ExtensionTypes.Yandex);
			JavaExtensionVM = new ExtensionViewModel(ExtensionTypes.Java);
			WindowsRdpExtensionVM = new ExtensionViewModel(ExtensionTypes.RemoteDesktop);
			CitrixExtensionVM = new ExtensionViewModel(ExtensionTypes.CitrixWorkspace);
			CitrixRemoteExecutorExtensionVM = new ExtensionViewModel(ExtensionTypes.CitrixRemoteExecutor);
			SeleniumExtensionVM = new SeleniumExtensionProviderViewModel();

			// The add-ons are checked each time the screen opens (each view model asks its provider once until it installs).
			this.WhenAnyValue(x => x.IsShowed).Where(isShowed => isShowed).Subscribe(async _ =>
			{
				foreach (var extension in new[] { GoogleChromeExtensionVM, MozillaFirefoxExtensionVM, YandexBrowserExtensionVM, JavaExtensionVM,
					         WindowsRdpExtensionVM, CitrixExtensionVM, CitrixRemoteExecutorExtensionVM })
					await extension.CheckIsExtensionInstalledAsync();
				await SeleniumExtensionVM.RefreshAsync();
			});

			ReturnToPreviousScreen = ReactiveCommand.Create(() => { IsShowed = false; });
			ResetLayout = ReactiveCommand.CreateFromObservable(() => MessageInteractions.ConfirmLayoutReset.Handle(Unit.Default)
				.Where(confirmed => confirmed == true)
				.Do(_ => layoutSerializer.ResetToDefaultLayout())
				.Select(_ => Unit.Default));

			// A cancelled dialog gives null and keeps the current path.
			SelectScriptDirectoryCommand = ReactiveCommand.CreateFromObservable(() => ShowSelectDirectoryDialogInteraction.Handle(Unit.Default)
				.Where(path => path is not null).Do(path => ScriptDefaultDirectoryPath = path).Select(_ => Unit.Default));
			SelectProjectDirectoryCommand = ReactiveCommand.CreateFromObservable(() => ShowSelectDirectoryDialogInteraction.Handle(Unit.Default)
				.Where(path => path is not null).Do(path => ProjectDefaultDirectoryPath = path).Select(_ => Unit.Default));
			SelectRepositoryDirectoryCommand = ReactiveCommand.CreateFromObservable(() => ShowSelectDirectoryDialogInteraction.Handle(Unit.Default)
				.Where(path => path is not null).Do(path => RepositoryDefaultDirectoryPath = path).Select(_ => Unit.Default));
		}

		public bool IsShowed
		{
			get => _isShowed;
			set => this.RaiseAndSetIfChanged(ref _isShowed, value);
		}

		/// <summary>The UI language applies from the next start: a change is announced through NotifyAboutLanguageChanges.</summary>
		public Language Language
		{
			get => _settings.Language;
			set
			{
				if (Set(_settings.Language, value, v => _settings.Language = v))
					NotifyAboutLanguageChanges.Handle(Unit.Default).Subscribe();
			}
		}

		public StatusLog StatusLog { get => _settings.StatusLog; set => Set(_settings.StatusLog, value, v => _settings.StatusLog = v); }

		public bool EnableAutoSave { get => _settings.EnableAutoSave; set => Set(_settings.EnableAutoSave, value, v => _settings.EnableAutoSave = v); }

		public int AutoSaveIntervalSeconds { get => _settings.AutoSaveIntervalSeconds; set => Set(_settings.AutoSaveIntervalSeconds, value, v => _settings.AutoSaveIntervalSeconds = v); }

		public bool InstallChromeExtensionFromCRX { get => _settings.InstallChromeExtensionFromCRX; set => Set(_settings.InstallChromeExtensionFromCRX, value, v => _settings.InstallChromeExtensionFromCRX = v); }

		public bool EnableAutoProjectAnalysis { get => _settings.EnableAutoProjectAnalysis; set => Set(_settings.EnableAutoProjectAnalysis, value, v => _settings.EnableAutoProjectAnalysis = v); }

		public ScriptViewVariant ScriptViewVariant { get => _settings.ScriptViewVariant; set => Set(_settings.ScriptViewVariant, value, v => _settings.ScriptViewVariant = v); }

		public StringsDisplayMode StringsDisplayMode { get => _settings.StringsDisplayMode; set => Set(_settings.StringsDisplayMode, value, v => _settings.StringsDisplayMode = v); }

		public CollapseMode CollapseMode { get => _settings.CollapseMode; set => Set(_settings.CollapseMode, value, v => _settings.CollapseMode = v); }

		public LogClearingMode LogClearingMode { get => _settings.LogClearingMode; set => Set(_settings.LogClearingMode, value, v => _settings.LogClearingMode = v); }

		public PauseOnScriptExceptionMode PauseOnScriptException { get => _settings.PauseOnScriptException; set => Set(_settings.PauseOnScriptException, value, v => _settings.PauseOnScriptException = v); }

		public PauseOnScriptExceptionHandlingMode PauseOnScriptExceptionHandlingMode { get => _settings.PauseOnScriptExceptionHandlingMode; set => Set(_settings.PauseOnScriptExceptionHandlingMode, value, v => _settings.PauseOnScriptExceptionHandlingMode = v); }

		public TypeOfDebug TypeOfDebug { get => _settings.TypeOfDebug; set => Set(_settings.TypeOfDebug, value, v => _settings.TypeOfDebug = v); }

		public UploadMasterFormatArchive UploadMasterFormatArchive { get => _settings.UploadMasterFormatArchive; set => Set(_settings.UploadMasterFormatArchive, value, v => _settings.UploadMasterFormatArchive = v); }

		public bool HideWindowWhenXPathCheckIsActive { get => _settings.HideWindowWhenXPathCheckIsActive; set => Set(_settings.HideWindowWhenXPathCheckIsActive, value, v => _settings.HideWindowWhenXPathCheckIsActive = v); }

		public double CodeEditorFontScale { get => _settings.CodeEditorFontScale; set => Set(_settings.CodeEditorFontScale, value, v => _settings.CodeEditorFontScale = v); }

		public bool EnableHighliteOnDebug { get => _settings.EnableHighliteOnDebug; set => Set(_settings.EnableHighliteOnDebug, value, v => _settings.EnableHighliteOnDebug = v); }

		public int HighlitingMilleconds { get => _settings.HighlitingMilleconds; set => Set(_settings.HighlitingMilleconds, value, v => _settings.HighlitingMilleconds = v); }

		public CommentsDisplayMode CommentsDisplayMode { get => _settings.CommentsDisplayMode; set => Set(_settings.CommentsDisplayMode, value, v => _settings.CommentsDisplayMode = v); }

		public int CommentsHeight { get => _settings.CommentsHeigth; set => Set(_settings.CommentsHeigth, value, v => _settings.CommentsHeigth = v); }

		public string ScriptDefaultDirectoryPath { get => _settings.ScriptDefaultDirectoryPath; set => Set(_settings.ScriptDefaultDirectoryPath, value, v => _settings.ScriptDefaultDirectoryPath = v); }

		public string ProjectDefaultDirectoryPath { get => _settings.ProjectDefaultDirectoryPath; set => Set(_settings.ProjectDefaultDirectoryPath, value, v => _settings.ProjectDefaultDirectoryPath = v); }

		public string RepositoryDefaultDirectoryPath { get => _settings.RepositoryDefaultDirectoryPath; set => Set(_settings.RepositoryDefaultDirectoryPath, value, v => _settings.RepositoryDefaultDirectoryPath = v); }

		public ExtensionViewModel GoogleChromeExtensionVM { get; }

		public ExtensionViewModel MozillaFirefoxExtensionVM { get; }

		public ExtensionViewModel YandexBrowserExtensionVM { get; }

		public ExtensionViewModel JavaExtensionVM { get; }

		public ExtensionViewModel WindowsRdpExtensionVM { get; }

		public ExtensionViewModel CitrixExtensionVM { get; }

		public ExtensionViewModel CitrixRemoteExecutorExtensionVM { get; }

		public SeleniumExtensionProviderViewModel SeleniumExtensionVM { get; }

		public ReactiveCommand<Unit, Unit> ReturnToPreviousScreen { get; }

		public ReactiveCommand<Unit, Unit> ResetLayout { get; }

		public ReactiveCommand<Unit, Unit> SelectScriptDirectoryCommand { get; }

		public ReactiveCommand<Unit, Unit> SelectProjectDirectoryCommand { get; }

		public ReactiveCommand<Unit, Unit> SelectRepositoryDirectoryCommand { get; }

		public Interaction<Unit, Unit> NotifyAboutLanguageChanges { get; } = new();

		/// <summary>Output: the chosen folder, null when cancelled.</summary>
		public Interaction<Unit, string> ShowSelectDirectoryDialogInteraction { get; } = new();

		/// <summary>Writes a changed value to the settings, saves them and notifies the view; false when unchanged.</summary>
		private bool Set<T>(T current, T value, Action<T> write, [CallerMemberName] string propertyName = null)
		{
			if (Equals(current, value))
				return false;

			write(value);
			_settings.Save();
			this.RaisePropertyChanged(propertyName);
			return true;
		}
	}
}
