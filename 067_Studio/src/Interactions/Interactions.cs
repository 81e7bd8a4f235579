using System;
using System.Collections.Generic;
using System.Reactive;
using ReactiveUI;
using Studio.ViewModels;

namespace Studio.Interactions
{
	/// <summary>
	/// Clipboard and process requests from view models and editors; App registers the handlers.
	/// </summary>
	public static class SystemInteractions
	{
		public static Interaction<string, Unit> CopyText { get; } = new();

		/// <summary>Input: the data format asked about.</summary>
		public static Interaction<string, bool> ClipboardContainsData { get; } = new();

		/// <summary>Input: the data format; output null when the clipboard cannot be opened.</summary>
		public static Interaction<string, object> GetClipboardData { get; } = new();

		public static Interaction<Unit, string> GetClipboardText { get; } = new();

		public static Interaction<(string Format, object Data), Unit> SetClipboardData { get; } = new();

		/// <summary>Input: the path of the script or project the new Studio process opens.</summary>
		public static Interaction<string, Unit> OpenInNewStudioWindow { get; } = new();
	}

	/// <summary>
	/// Message boxes and confirmations; the Confirm* outputs are true (yes/OK), false (no) or null (cancel).
	/// </summary>
	public static class MessageInteractions
	{
		public static Interaction<string, Unit> Information { get; } = new();

		public static Interaction<Exception, Unit> Error { get; } = new();

		public static Interaction<string, Unit> UnhandledObservableError { get; } = new();

		public static Interaction<Exception, Unit> FileSaveError { get; } = new();

		public static Interaction<Exception, Unit> MasterBackgroundConnectionError { get; } = new();

		public static Interaction<Exception, Unit> MasterProjectUploadError { get; } = new();

		public static Interaction<Exception, Unit> MasterProjectGetInfoError { get; } = new();

		public static Interaction<Exception, Unit> CompetitiveLicenseError { get; } = new();

		public static Interaction<Unit, bool?> ConfirmSaveProjectChanges { get; } = new();

		/// <summary>Input: the temporary file found.</summary>
		public static Interaction<string, bool?> ConfirmOpeningTemporaryFile { get; } = new();

		public static Interaction<IEnumerable<string>, bool?> ConfirmOpeningTemporaryFiles { get; } = new();

		public static Interaction<Unit, bool?> ConfirmLayoutReset { get; } = new();
	}

	public static class DialogInteractions
	{
		/// <summary>Input: the registered Window type to show modally over the main window.</summary>
		public static Interaction<Type, Unit> ShowDialogInteraction { get; } = new();

		/// <summary>Output: true when the user chose to activate, false for the demo.</summary>
		public static Interaction<ActivationViewModel, bool> ShowActivationDialog { get; } = new();
	}
}
