using System;

namespace Studio.Views.ProjectScreen
{
	internal static class StepSearchExtensions
	{
		/// <summary>The quick step search's match: the text holds the typed text, whatever the case.</summary>
		public static bool ContainsIgnoreCase(this string text, string value) => text.Contains(value, StringComparison.OrdinalIgnoreCase);
	}
}
