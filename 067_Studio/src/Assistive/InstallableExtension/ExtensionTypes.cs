namespace Studio.Assistive.InstallableExtension
{
	/// <summary>The add-on tiles of the settings screen (their icons and titles).</summary>
	public enum ExtensionTypes
	{
		Google,
		Mozilla,
		Yandex,
		Java,
		Selenium,
		RDP,
		Citrix,
		CitrixRemoteExecutor
	}

	public static class ExtensionTypesExtensions
	{
		/// <summary>The tile of one of the plugin installer's add-ons (every Selenium driver shares the Selenium tile).</summary>
		public static ExtensionTypes ToTile(this PluginInstaller.InstallableExtension.ExtensionTypes type) => type switch
		{
			PluginInstaller.InstallableExtension.ExtensionTypes.Chrome => ExtensionTypes.Google,
			PluginInstaller.InstallableExtension.ExtensionTypes.Firefox => ExtensionTypes.Mozilla,
			PluginInstaller.InstallableExtension.ExtensionTypes.Yandex => ExtensionTypes.Yandex,
			PluginInstaller.InstallableExtension.ExtensionTypes.Java => ExtensionTypes.Java,
			PluginInstaller.InstallableExtension.ExtensionTypes.RemoteDesktop => ExtensionTypes.RDP,
			PluginInstaller.InstallableExtension.ExtensionTypes.CitrixWorkspace => ExtensionTypes.Citrix,
			PluginInstaller.InstallableExtension.ExtensionTypes.CitrixRemoteExecutor => ExtensionTypes.CitrixRemoteExecutor,
			_ => ExtensionTypes.Selenium
		};
	}
}
