using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using PluginInstaller.InstallableExtension;
using PluginInstaller.ViewModels;
using ReactiveUI;
using Studio.Interactions;

namespace Studio.ViewModels.SettingsScreen
{
	/// <summary>
	/// The Selenium tile of the settings: the web drivers of the browsers that have one (the plugin installer's
	/// Selenium providers), managed in the web driver manager; installed when any is, with their versions.
	/// </summary>
	public class SeleniumExtensionProviderViewModel : ReactiveObject
	{
		private bool _isInstalled;
		private string _shortVersionDesc = string.Empty;
		private string _longVersionDesc = string.Empty;

		public SeleniumExtensionProviderViewModel()
		{
			Drivers = Enum.GetValues<ExtensionTypes>()
				.Where(t => t.ToString().StartsWith("Selenium", StringComparison.Ordinal))
				.Select(t => new ExtensionViewModel(t))
				.Where(vm => vm.ExtensionProvider != null)
				.ToList();
			// The tile opens the web driver manager, where each driver is installed, updated or removed; the tile is refreshed after.
			InstallExtensionCommand = ReactiveCommand.CreateFromObservable(() => ShowWebDriverManager.Handle(Unit.Default)
				.SelectMany(_ => Observable.FromAsync(RefreshAsync)));
			InstallExtensionCommand.ThrownExceptions.SelectMany(MessageInteractions.Error.Handle).Subscribe();
		}

		public IReadOnlyList<ExtensionViewModel> Drivers { get; }

		public bool IsInstalled
		{
			get => _isInstalled;
			private set => this.RaiseAndSetIfChanged(ref _isInstalled, value);
		}

		public string ShortVersionDesc
		{
			get => _shortVersionDesc;
			private set => this.RaiseAndSetIfChanged(ref _shortVersionDesc, value);
		}

		public string LongVersionDesc
		{
			get => _longVersionDesc;
			private set => this.RaiseAndSetIfChanged(ref _longVersionDesc, value);
		}

		public ReactiveCommand<Unit, Unit> InstallExtensionCommand { get; }

		public Interaction<Unit, Unit> ShowWebDriverManager { get; } = new();

		public async Task RefreshAsync()
		{
			foreach (var driver in Drivers)
				await driver.CheckIsExtensionInstalledAsync();
			var installed = Drivers.Where(d => d.IsInstalled).ToList();
			IsInstalled = installed.Count > 0;
			ShortVersionDesc = string.Join(", ", installed.Select(d => d.ShortVersionDesc).Where(s => !string.IsNullOrEmpty(s)));
			LongVersionDesc = string.Join(Environment.NewLine, installed.Select(d => $"{d.Type}: {d.LongVersionDesc}"));
		}
	}
}
