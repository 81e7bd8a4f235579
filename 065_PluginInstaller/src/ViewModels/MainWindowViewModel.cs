/*
 * Builds the main window's state: one ExtensionViewModel per extension type, a command that checks
 * all of them for an existing installation, and an IsInstalling flag. The constructor creates the
 * fourteen child view models first, then starts the installation check once, then wires the flag
 * to their install commands. The check finds the children by reflection over this object's own
 * properties, so a new ExtensionViewModel property is checked without further changes. The
 * IsInstalling binding lists each child by name.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using PluginInstaller.InstallableExtension;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace PluginInstaller.ViewModels;

public class MainWindowViewModel : ReactiveObject
{
    public MainWindowViewModel()
    {
        GoogleChromeExtensionVM = new(ExtensionTypes.Chrome);
        MozillaFirefoxExtensionVM = new(ExtensionTypes.Firefox);
        YandexBrowserExtensionVM = new(ExtensionTypes.Yandex);
        JavaExtensionVM = new(ExtensionTypes.Java);
        SeleniumEdgeChromiunExtensionVM = new(ExtensionTypes.SeleniumEdgeChromium);
        SeleniumEdgeExtensionVM = new(ExtensionTypes.SeleniumEdge);
        SeleniumGoogleChromeExtensionVM = new(ExtensionTypes.SeleniumChrome);
        SeleniumInternetExplorerExtensionVM = new(ExtensionTypes.SeleniumInternetExplorer);
        SeleniumMozillaFirefoxExtensionVM = new(ExtensionTypes.SeleniumFirefox);
        SeleniumOperaExtensionVM = new(ExtensionTypes.SeleniumOpera);
        SeleniumYandexExtensionVM = new(ExtensionTypes.SeleniumYandex);
        WindowsRdpExtensionVM = new(ExtensionTypes.RemoteDesktop);
        CitrixExtensionVM = new(ExtensionTypes.CitrixWorkspace);
        CitrixRemoteExecutorExtensionVM = new(ExtensionTypes.CitrixRemoteExecutor);

        // Wraps the parallel check so the view can rerun it and observe its execution state.
        CheckInstalledExtensionsCommand = ReactiveCommand.CreateFromTask(CheckInstalledExtensionsAsync);

        // Pushes a single value into the command, so the installation check runs once as soon as
        // the view model is built, without the view triggering it.
        Observable.Return(Unit.Default)
                  .InvokeCommand(CheckInstalledExtensionsCommand);

        // Called last, after every child property is assigned, because the binding reads those
        // properties.
        IsInstallingBinding();
    }

    public ExtensionViewModel GoogleChromeExtensionVM { get; }

    public ExtensionViewModel MozillaFirefoxExtensionVM { get; }

    public ExtensionViewModel YandexBrowserExtensionVM { get; }

    public ExtensionViewModel JavaExtensionVM { get; }

    public ExtensionViewModel SeleniumGoogleChromeExtensionVM { get; }

    public ExtensionViewModel SeleniumMozillaFirefoxExtensionVM { get; }

    public ExtensionViewModel SeleniumYandexExtensionVM { get; }

    public ExtensionViewModel SeleniumEdgeChromiunExtensionVM { get; }

    public ExtensionViewModel SeleniumEdgeExtensionVM { get; }
    
    public ExtensionViewModel SeleniumInternetExplorerExtensionVM { get; }
    
    public ExtensionViewModel SeleniumOperaExtensionVM { get; }
    
    public ExtensionViewModel WindowsRdpExtensionVM { get; }
    
    public ExtensionViewModel CitrixExtensionVM { get; }


    public ExtensionViewModel CitrixRemoteExecutorExtensionVM { get; }


    public ReactiveCommand<Unit, Unit> CheckInstalledExtensionsCommand { get; }


    /// <summary>
    /// The Fody ReactiveUI weaver turns this auto-property into one that raises property-change
    /// notifications, which lets the view and BindTo use it.
    /// </summary>
    [Reactive]
    public bool IsInstalling { get; set; }

    /// <summary>
    /// Starts every child's installation check at once and completes when all of them finish. A
    /// faulted check faults the returned task.
    /// </summary>
    private Task CheckInstalledExtensionsAsync()
    {
        return Task.WhenAll(GetExtensionInstallChecks());

        // Lazy iterator. Task.WhenAll enumerates it, and each check starts only when its element
        // is produced.
        IEnumerable<Task> GetExtensionInstallChecks()
        {
            // Takes public properties of the runtime type whose declared type is exactly
            // ExtensionViewModel. A property typed as a subclass or as an interface would not
            // match.
            foreach (ExtensionViewModel extensionViewModel in GetType()
                                                             .GetProperties()
                                                             .Where(x => x.PropertyType == typeof(ExtensionViewModel))
                                                             .Select(GetPropertyValue))
            {
                // Skips a property that has no view model assigned, rather than passing a null
                // task to WhenAll.
                if (extensionViewModel != null)
                    yield return extensionViewModel.CheckIsExtensionInstalledAsync();
            }
        }

        object GetPropertyValue(PropertyInfo x)
        {
            return x.GetValue(this);
        }
    }

    /// <summary>
    /// Merges the IsExecuting streams of all fourteen install commands. IsInstalling takes
    /// whichever value was emitted last by any of them. DistinctUntilChanged drops repeats. For
    /// example, Chrome emitting true and then Java emitting true produces a single true.
    /// </summary>
    private void IsInstallingBinding()
    {
        this.WhenAnyObservable(x => x.GoogleChromeExtensionVM.InstallExtensionCommand.IsExecuting)
            .Merge(this.WhenAnyObservable(x => x.MozillaFirefoxExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.YandexBrowserExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.JavaExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.SeleniumEdgeChromiunExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.SeleniumEdgeExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.SeleniumGoogleChromeExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.SeleniumInternetExplorerExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.SeleniumMozillaFirefoxExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.SeleniumOperaExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.SeleniumYandexExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.WindowsRdpExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.CitrixExtensionVM.InstallExtensionCommand.IsExecuting))
            .Merge(this.WhenAnyObservable(x => x.CitrixRemoteExecutorExtensionVM.InstallExtensionCommand.IsExecuting))
            .DistinctUntilChanged()
            .BindTo(this, x => x.IsInstalling);
    }
}
