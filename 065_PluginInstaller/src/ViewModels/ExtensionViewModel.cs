/*
 * Exposes installing and uninstalling one extension type to the UI through ReactiveUI commands,
 * with reactive properties for its installed state and version text. The constructor resolves a
 * provider for the type, and a null provider disables installing and makes the status check do
 * nothing. CheckIsExtensionInstalledAsync queries the provider once and records that in
 * _isExtensionChecked. Both commands clear that flag after acting and run the check again, so the
 * properties follow the new state.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using PluginInstaller.InstallableExtension;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace PluginInstaller.ViewModels
{
  /// <summary>
  /// ViewModel для установки расширений.
  /// </summary>
  public sealed class ExtensionViewModel : ReactiveObject
  {
    #region Interactions

    public Interaction<InstallationResult, Unit> ShowMessageInteraction { get; } = new Interaction<InstallationResult, Unit>();
    #endregion
    private bool _isExtensionChecked;

    #region Properties
    public ExtensionViewModel(ExtensionTypes type)
    {
      ExtensionProvider = InstallableExtension.ExtensionProvider.GetProvider(type);
      Type = type;
      // Observable.Return emits once, so whether a provider was found fixes the command's enabled
      // state at construction.
      InstallExtensionCommand = ReactiveCommand.CreateFromTask(InstallExtensionAsync, Observable.Return(ExtensionProvider != null));
      // Enabled only while IsInstalled is true; with no provider IsInstalled is never set, so
      // uninstall stays disabled.
      UninstallExtensionCommand = ReactiveCommand.CreateFromTask(UninstallExtensionAsync, this.WhenAnyValue(x => x.IsInstalled));
    }
    public ExtensionProvider ExtensionProvider { get; }
    public ExtensionTypes Type { get; }

    /// <summary>
    /// Краткое описание версия компонента.
    /// </summary>
    [Reactive]
    public string ShortVersionDesc { get; set; }

    /// <summary>
    /// Развернутое описание версия компонента.
    /// </summary>
    [Reactive]
    public string LongVersionDesc { get; set; }

    /// <summary>
    /// Установлен ли компонент.
    /// </summary>
    [Reactive]
    public bool IsInstalled { get; set; }

    /// <summary>
    /// Показывать развернутое описание независимо от того, установлен ли компонет.
    /// </summary>
    [Reactive]
    public bool ForceShowLongVersionDesc { get; set; }
    #endregion

    #region Commands
    public ReactiveCommand<Unit, Unit> InstallExtensionCommand { get; }
    public ReactiveCommand<Unit, Unit> UninstallExtensionCommand { get; }
    #endregion

    #region Methods
    /// <summary>
    /// Проверяет установлен ли компонент.
    /// </summary>
    public async Task CheckIsExtensionInstalledAsync()
    {
      if (ExtensionProvider == null)
      {
        return;
      }
      if (!_isExtensionChecked)
      {
        // Set before the await so a call made while the query is pending returns without querying
        // again.
        _isExtensionChecked = true;
        var installationResult = await ExtensionProvider.IsExtensionInstalledAsync();
        IsInstalled = installationResult.IsInstalled;
        ShortVersionDesc = installationResult.ShortVersionDesc;
        LongVersionDesc = installationResult.LongVersionDesc;
        ForceShowLongVersionDesc = installationResult.ForceShowLongVersionDesc;
      }
    }

    /// <summary>
    /// Устанавливает компонент.
    /// </summary>
    private async Task InstallExtensionAsync()
    {
      // Skips an extension that is already installed unless the type name contains "Selenium",
      // which may be installed again.
      if (!Type.ToString().Contains("Selenium") && IsInstalled) return;
      
      var installationResult = await ExtensionProvider.TryInstallExtensionAsync();
      
      // A null result shows no message, but the state is still refreshed below.
      if (installationResult != null)
      {
        await ShowMessageInteraction.Handle(installationResult);
      }
      _isExtensionChecked = false;
      await CheckIsExtensionInstalledAsync();

    }

    /// <summary>
    /// Удаляет компонент.
    /// </summary>
    private async Task UninstallExtensionAsync()
    {
      await ExtensionProvider.UninstallExtensionAsync();
      _isExtensionChecked = false;
      await CheckIsExtensionInstalledAsync();
    }
    #endregion
  }
}
