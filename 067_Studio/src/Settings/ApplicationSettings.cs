using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using VALVINOR.Core.ScriptEnvironment;
using VALVINOR.Engine.Enums;
using UI.Interfaces;

namespace Studio.Settings
{
	/// <summary>
	/// The settings callers read through the container (views of strings and comments, the Excel range picker).
	/// </summary>
	public interface IApplicationSettings
	{
		event EventHandler SettingsUpdated;

		StringsDisplayMode StringsDisplayMode { get; }

		CommentsDisplayMode CommentsDisplayMode { get; }

		int CommentsHeigth { get; }

		string LastOpenedExcelFilePath { get; set; }

		void Save();
	}

	/// <summary>
	/// Studio's user settings, kept as JSON in %LOCALAPPDATA%\EVVIVIO\Studio\settings.json. Default is the instance
	/// TryLoad loaded (App registers it as IApplicationSettings, IDebugHighliteInfo and 068's IUiSettings); Save writes it and raises
	/// SettingsUpdated.
	/// </summary>
	public sealed class ApplicationSettings : IApplicationSettings, IDebugHighliteInfo, IUiSettings
	{
		private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true, Converters = { new JsonStringEnumConverter() } };

		internal static string FilePath { get; set; } = System.IO.Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "Studio", "settings.json");

		public static ApplicationSettings Default { get; private set; } = new();

		public event EventHandler SettingsUpdated;

		public Language Language { get; set; } = Language.UnitedKingdom;

		public StatusLog StatusLog { get; set; }

		public bool EnableAutoSave { get; set; }

		public int AutoSaveIntervalSeconds { get; set; } = 300;

		public bool InstallChromeExtensionFromCRX { get; set; }

		public bool EnableAutoProjectAnalysis { get; set; } = true;

		public ScriptViewVariant ScriptViewVariant { get; set; } = ScriptViewVariant.Tree;

		public StringsDisplayMode StringsDisplayMode { get; set; } = StringsDisplayMode.SingleLine;

		public CollapseMode CollapseMode { get; set; }

		public LogClearingMode LogClearingMode { get; set; } = LogClearingMode.Off;

		public PauseOnScriptExceptionMode PauseOnScriptException { get; set; } = PauseOnScriptExceptionMode.Off;

		public PauseOnScriptExceptionHandlingMode PauseOnScriptExceptionHandlingMode { get; set; }

		public TypeOfDebug TypeOfDebug { get; set; }

		public UploadMasterFormatArchive UploadMasterFormatArchive { get; set; }

		public bool HideWindowWhenXPathCheckIsActive { get; set; }

		public double CodeEditorFontScale { get; set; } = 1;

		public double ScriptDocumentScale { get; set; } = 1;

		public bool EnableHighliteOnDebug { get; set; }

		public int HighlitingMilleconds { get; set; } = 500;

		public CommentsDisplayMode CommentsDisplayMode { get; set; } = CommentsDisplayMode.Expanded;

		public int CommentsHeigth { get; set; } = 3;

		public string ScriptDefaultDirectoryPath { get; set; }

		public string ProjectDefaultDirectoryPath { get; set; }

		public string RepositoryDefaultDirectoryPath { get; set; }

		public string LastOpenedExcelFilePath { get; set; }

		/// <summary>
		/// Loads the saved settings into Default. A missing or unreadable file gives the defaults (and false).
		/// </summary>
		public static bool TryLoad(out ApplicationSettings settings)
		{
			var loaded = false;
			settings = new ApplicationSettings();
			try
			{
				if (File.Exists(FilePath))
				{
					settings = JsonSerializer.Deserialize<ApplicationSettings>(File.ReadAllText(FilePath), JsonOptions) ?? settings;
					loaded = true;
				}
			}
			catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
			{
			}

			Default = settings;
			return loaded;
		}

		public void Save()
		{
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(FilePath)!);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(this, JsonOptions));
			SettingsUpdated?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Lets views re-render strings after the mode changed outside Save.
		/// </summary>
		public void RaiseStringsDisplayModeChanged() => SettingsUpdated?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// The UI language; each value is the culture identifier App.OnStartup sets as the UI culture.
	/// </summary>
	public enum Language
	{
		UnitedKingdom = 2057,
		Russian = 1049,
		Spain = 3082,
		Brazil = 1046,
	}

	public enum ScriptViewVariant
	{
		Tree,
		Flowchart,
		Strings,
		Text,
		Code,
		Scenario,
	}

	public enum StringsDisplayMode
	{
		SingleLine,
		Autoscrambling,
	}

	public enum CommentsDisplayMode
	{
		Expanded,
		Collapsed,
		Text,
	}

	public enum LogClearingMode
	{
		Off,
		OnSceenarioStart,
	}

	// The members of these settings are named nowhere in the code or its resources.
	public enum StatusLog { }

	public enum CollapseMode { }

	public enum TypeOfDebug { }

	public enum UploadMasterFormatArchive { }
}
