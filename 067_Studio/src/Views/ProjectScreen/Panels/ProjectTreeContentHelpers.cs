using System;
using System.IO;
using System.Linq;

namespace Studio.Helpers
{
	/// <summary>File extensions Studio's project tree knows.</summary>
	internal static class FileExtensions
	{
		/// <summary>The project file's extension.</summary>
		public const string Pixproj = ".pixproj";
	}

	internal static class PlatformHelper
	{
		/// <summary>How the file system compares paths: without case on Windows.</summary>
		public static StringComparison PathComparison => OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
	}
}

namespace VALVINOR.Extensions
{
	internal static class FileNameStringExtensions
	{
		/// <summary>The text with every character a file name cannot hold replaced by '_' (a project name becomes a file name).</summary>
		public static string ReplaceInvalidFileNameChars(this string text) =>
			text == null ? null : new string(text.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
	}
}
