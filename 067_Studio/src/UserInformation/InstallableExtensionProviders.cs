using System.Diagnostics;
using System.IO;
using System.Text.Json;
using Microsoft.Win32;
using ObsaNex.Helpers;

namespace Studio.Assistive.InstallableExtension
{
	/// <summary>
	/// A browser whose Studio extension talks to the native messaging host (059) registered for it under
	/// HKCU\{RegistryKeyPath}: the key's default value is the host manifest, whose "path" is the host program.
	/// </summary>
	public abstract class ChromiumExtensionProvider
	{
		protected ChromiumExtensionProvider(IProcessFunctions processFunctions)
		{
		}

		public abstract string BrowserDisplayName { get; }

		protected abstract string RegistryKeyPath { get; }

		/// <summary>The registered host program's file version; false when no host is registered or it cannot be read.</summary>
		public bool GetProductVersionChromeNativeMessagingHost(out int major, out int minor, out int build, out int revision)
		{
			major = minor = build = revision = 0;
			try
			{
				using var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath);
				if (key?.GetValue(string.Empty) is not string manifestPath || !File.Exists(manifestPath))
					return false;

				using var manifest = JsonDocument.Parse(File.ReadAllText(manifestPath));
				if (!manifest.RootElement.TryGetProperty("path", out var pathElement) || pathElement.GetString() is not { } hostPath)
					return false;

				hostPath = Path.GetFullPath(hostPath, Path.GetDirectoryName(manifestPath)!);
				if (!File.Exists(hostPath))
					return false;

				var version = FileVersionInfo.GetVersionInfo(hostPath);
				(major, minor, build, revision) = (version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (JsonException)
			{
				return false;
			}
		}
	}

	public class GoogleChromeWindowsExtensionProvider : ChromiumExtensionProvider
	{
		public GoogleChromeWindowsExtensionProvider(IProcessFunctions processFunctions) : base(processFunctions)
		{
		}

		public override string BrowserDisplayName => "Google Chrome";

		protected override string RegistryKeyPath => @"SOFTWARE\Google\Chrome\NativeMessagingHosts\com.evvivio.chromemessaginghost";
	}

	public class MozillaFirefoxWindowsExtensionProvider : ChromiumExtensionProvider
	{
		public MozillaFirefoxWindowsExtensionProvider(IProcessFunctions processFunctions) : base(processFunctions)
		{
		}

		public override string BrowserDisplayName => "Mozilla Firefox";

		protected override string RegistryKeyPath => @"SOFTWARE\Mozilla\NativeMessagingHosts\com.evvivio.firefoxmessaginghost";
	}
}
