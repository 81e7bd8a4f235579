/*
 * Lists the kinds of extension and driver the installer can handle. Each member carries a Display
 * attribute whose Name is a key into the Messages resource class, so the shown label comes from
 * localized resources and not from the member name. Members are numbered implicitly from Chrome =
 * 0 up to CitrixRemoteExecutor = 13, so inserting or reordering members shifts the numbers of
 * every member after the change.
 */
using PluginInstaller.Resources;
using System.ComponentModel.DataAnnotations;

namespace PluginInstaller.InstallableExtension;

public enum ExtensionTypes
{
    /// <summary>
    /// nameof ties each key to an existing Messages property, so renaming the resource without
    /// updating the key fails at compile time.
    /// </summary>
    [Display(Name = nameof(Messages.ExtensionTypes_Chrome), ResourceType = typeof(Messages))]
    Chrome,
    [Display(Name = nameof(Messages.ExtensionTypes_Firefox), ResourceType = typeof(Messages))]
    Firefox,
    [Display(Name = nameof(Messages.ExtensionTypes_Yandex), ResourceType = typeof(Messages))]
    Yandex,
    [Display(Name = nameof(Messages.ExtensionTypes_Java), ResourceType = typeof(Messages))]
    Java,
    [Display(Name = nameof(Messages.ExtensionTypes_SeleniumChrome), ResourceType = typeof(Messages))]
    SeleniumChrome,
    [Display(Name = nameof(Messages.ExtensionTypes_SeleniumFirefox), ResourceType = typeof(Messages))]
    SeleniumFirefox,
    [Display(Name = nameof(Messages.ExtensionTypes_SeleniumYandex), ResourceType = typeof(Messages))]
    SeleniumYandex,
    [Display(Name = nameof(Messages.ExtensionTypes_SeleniumEdgeChromium), ResourceType = typeof(Messages))]
    SeleniumEdgeChromium,
    [Display(Name = nameof(Messages.ExtensionTypes_SeleniumEdge), ResourceType = typeof(Messages))]
    SeleniumEdge,
    [Display(Name = nameof(Messages.ExtensionTypes_SeleniumInternetExplorer), ResourceType = typeof(Messages))]
    SeleniumInternetExplorer,
    [Display(Name = nameof(Messages.ExtensionTypes_SeleniumOpera), ResourceType = typeof(Messages))]
    SeleniumOpera,
    [Display(Name = nameof(Messages.ExtensionTypes_RemoteDesktop), ResourceType = typeof(Messages))]
    RemoteDesktop,
    [Display(Name = nameof(Messages.ExtensionTypes_CitrixWorkspace), ResourceType = typeof(Messages))]
    CitrixWorkspace,
    [Display(Name = nameof(Messages.ExtensionTypes_CitrixRemoteExecutor), ResourceType = typeof(Messages))]
    CitrixRemoteExecutor,
}
