using System;
using System.Reactive;
using System.Reactive.Linq;
using QLicense;
using ReactiveUI;
using Studio.Interactions;
using VALVINOR.Engine;

namespace Studio.ViewModels
{
	/// <summary>
	/// The activation dialog: shows this machine's id (for the vendor to bind a licence to), installs a chosen
	/// licence file through Validate.ValidateLicenseByPath and copies the id. The window closes with true on
	/// Activate and false on Demo.
	/// </summary>
	public class ActivationViewModel : ReactiveObject
	{
		public ActivationViewModel(Uri knowledgeBase)
		{
			UID = Convert.ToHexString(LicenseHandler.GenerateUIDBytes());

			ChooseFileCommand = ReactiveCommand.CreateFromObservable(() => ShowFileDialogInteraction.Handle(Unit.Default));
			ChooseFileCommand
				.Where(path => !string.IsNullOrEmpty(path))
				.Subscribe(path => LicenseFilePath = path);

			// Installs the chosen file; with none chosen the installed licence is validated again.
			ActivateCommand = ReactiveCommand.Create(() => LicenseInfo = Validate.ValidateLicenseByPath(LicenseFilePath));
			CopyUidCommand = ReactiveCommand.CreateFromObservable(() => SystemInteractions.CopyText.Handle(UID));
			OpenKnowledgeBaseCommand = ReactiveCommand.Create(() => VALVINOR.Engine.Helper.ProcessHelper.StartAndDispose(knowledgeBase.AbsoluteUri));
		}

		public string UID { get; }

		public string LicenseFilePath { get; private set; }

		/// <summary>The result of the last activation.</summary>
		public LicenseInfo LicenseInfo { get; private set; }

		public ReactiveCommand<Unit, string> ChooseFileCommand { get; }

		public ReactiveCommand<Unit, LicenseInfo> ActivateCommand { get; }

		public ReactiveCommand<Unit, Unit> CopyUidCommand { get; }

		public ReactiveCommand<Unit, Unit> OpenKnowledgeBaseCommand { get; }

		/// <summary>Output: the chosen licence file, empty when cancelled.</summary>
		public Interaction<Unit, string> ShowFileDialogInteraction { get; } = new();
	}
}
