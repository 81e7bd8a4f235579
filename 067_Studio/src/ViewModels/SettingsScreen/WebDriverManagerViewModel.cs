using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ObsaNex.Paths.Helpers;
using PluginInstaller.InstallableExtension;
using PluginInstaller.ViewModels;
using ReactiveUI;
using Studio.Interactions;

namespace Studio.ViewModels.SettingsScreen
{
	/// <summary>
	/// The web drivers window: the browsers with a Selenium driver provider (the plugin installer's); install, update
	/// (download anew) or uninstall the selected one's driver, or open the drivers folder. Failures go to MessageInteractions.Error.
	/// </summary>
	public class WebDriverManagerViewModel : ReactiveObject
	{
		private ExtensionViewModel? _selectedDriver;

		public WebDriverManagerViewModel()
		{
			WebDrivers = Enum.GetValues<ExtensionTypes>()
				.Where(t => t.ToString().StartsWith("Selenium", StringComparison.Ordinal))
				.Select(t => new ExtensionViewModel(t))
				.Where(vm => vm.ExtensionProvider != null)
				.ToList();
			foreach (var driver in WebDrivers)
				driver.CheckIsExtensionInstalledAsync();
			_selectedDriver = WebDrivers.FirstOrDefault();

			var installed = this.WhenAnyValue(x => x.SelectedDriver!.IsInstalled);
			var hasDriver = this.WhenAnyValue(x => x.SelectedDriver).Select(d => d != null);
			Install = ReactiveCommand.CreateFromTask(() => Run(p => p.TryInstallExtensionAsync()),
				hasDriver.CombineLatest(installed, (has, isInstalled) => has && !isInstalled));
			Update = ReactiveCommand.CreateFromTask(() => Run(p => p.TryInstallExtensionAsync()), installed);
			Uninstall = ReactiveCommand.CreateFromTask(() => Run(p => p.UninstallExtensionAsync()), installed);
			OpenDir = ReactiveCommand.Create(() =>
			{
				Directory.CreateDirectory(AppDirectories.PathToWebDriver);
				VALVINOR.Engine.Helper.ProcessHelper.StartAndDispose(AppDirectories.PathToWebDriver);
			});
		}

		public IReadOnlyList<ExtensionViewModel> WebDrivers { get; }

		public ExtensionViewModel? SelectedDriver
		{
			get => _selectedDriver;
			set => this.RaiseAndSetIfChanged(ref _selectedDriver, value);
		}

		public ReactiveCommand<Unit, Unit> Install { get; }

		public ReactiveCommand<Unit, Unit> Update { get; }

		public ReactiveCommand<Unit, Unit> Uninstall { get; }

		public ReactiveCommand<Unit, Unit> OpenDir { get; }

		/// <summary>Runs the provider's action on the selected driver, then reads its state again.</summary>
		private async Task Run(Func<ExtensionProvider, Task<InstallationResult>> action)
		{
			var driver = SelectedDriver!;
			try
			{
				await action(driver.ExtensionProvider);
				var state = await driver.ExtensionProvider.IsExtensionInstalledAsync();
				driver.IsInstalled = state.IsInstalled;
				driver.ShortVersionDesc = state.ShortVersionDesc;
				driver.LongVersionDesc = state.LongVersionDesc;
			}
			catch (Exception ex)
			{
				await MessageInteractions.Error.Handle(ex);
			}
		}
	}
}
