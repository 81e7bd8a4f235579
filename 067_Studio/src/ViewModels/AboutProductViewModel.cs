using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using QLicense;
using ReactiveUI;
using Studio.Interactions;
using VALVINOR.Engine;

namespace Studio.ViewModels
{
	/// <summary>
	/// The about panel of the main window (shown while IsShowed): product version, machine id and the installed
	/// licence, which can be added (through the activation dialog) or deleted. The licence is checked by
	/// Validate.ValidateLicenseByPath each time it changes.
	/// </summary>
	public class AboutProductViewModel : ReactiveObject
	{
		private LicenseInfo _licenseInfo;
		private bool _isShowed;

		public AboutProductViewModel(Uri knowledgeBase)
		{
			ProductVersion = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
			                 ?? Assembly.GetExecutingAssembly().GetName().Version?.ToString();
			Guid = Convert.ToHexString(LicenseHandler.GenerateUIDBytes());
			LicenseInfo = Validate.ValidateLicenseByPath();

			CopyGuid = ReactiveCommand.CreateFromObservable(() => SystemInteractions.CopyText.Handle(Guid));
			AddLicense = ReactiveCommand.CreateFromObservable(() => DialogInteractions.ShowActivationDialog.Handle(new ActivationViewModel(knowledgeBase)));
			AddLicense.Subscribe(_ => LicenseInfo = Validate.ValidateLicenseByPath());
			DeleteLicense = ReactiveCommand.CreateFromObservable(() => ConfirmLicenseDeletion.Handle(Unit.Default)
				.Where(confirmed => confirmed)
				.SelectMany(_ =>
				{
					var deleted = Validate.TryDeleteLicense(out var error);
					LicenseInfo = Validate.ValidateLicenseByPath();
					return ShowDeletionResult.Handle((deleted, error));
				}));
			CloseViewCommand = ReactiveCommand.Create(() => { IsShowed = false; });
		}

		public bool IsShowed
		{
			get => _isShowed;
			set => this.RaiseAndSetIfChanged(ref _isShowed, value);
		}

		public string ProductVersion { get; }

		/// <summary>This machine's id, the one a licence is bound to.</summary>
		public string Guid { get; }

		public LicenseInfo LicenseInfo
		{
			get => _licenseInfo;
			private set
			{
				this.RaiseAndSetIfChanged(ref _licenseInfo, value);
				this.RaisePropertyChanged(nameof(CanAddLicense));
				this.RaisePropertyChanged(nameof(CanDeleteLicense));
			}
		}

		public bool CanAddLicense => LicenseInfo?.Status != LicenseStatus.VALID;

		public bool CanDeleteLicense => LicenseInfo?.Status == LicenseStatus.VALID;

		public ReactiveCommand<Unit, Unit> CopyGuid { get; }

		public ReactiveCommand<Unit, bool> AddLicense { get; }

		public ReactiveCommand<Unit, Unit> DeleteLicense { get; }

		public ReactiveCommand<Unit, Unit> CloseViewCommand { get; }

		public Interaction<Unit, bool> ConfirmLicenseDeletion { get; } = new();

		/// <summary>Input: whether the licence was deleted, and the error when it was not.</summary>
		public Interaction<(bool, string), Unit> ShowDeletionResult { get; } = new();

		/// <summary>"dd.MM.yyyy - dd.MM.yyyy" of the licence, empty without one.</summary>
		public string GetLicenceDateRange() => LicenseInfo?.Entity is { } entity
			? $"{entity.StartDate:dd.MM.yyyy} - {entity.StopDate:dd.MM.yyyy}"
			: string.Empty;
	}
}
