/*
 * Shows one installable extension as a clickable tile: an icon and a localized title chosen from
 * the extension type, a short version text with a popup for the long version text, and message
 * boxes requested by the view model. Every binding and subscription is created inside
 * WhenActivated and disposed with its disposable, so none outlives the view's activation. A left
 * click anywhere on RootBorder, including on the version text, which re-raises its clicks there,
 * runs the view model's install command. The popup opens on hover over the version text and closes
 * 500 ms after the pointer leaves the text or the popup, unless the pointer is then over the
 * popup.
 */
#nullable disable

using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using VALVINOR.Engine.Helper;
using ReactiveUI;
using Studio.Assistive.InstallableExtension;
using Studio.Utils;
using UI;
using UI.Windows;

namespace Studio.Views.SettingsScreen
{
  public sealed partial class ExtensionView : ReactiveUserControl<PluginInstaller.ViewModels.ExtensionViewModel>
  {
    public ExtensionView ()
    {
      InitializeComponent ();
      this.WhenActivated ( d =>
      {
        this.OneWayBind ( ViewModel,
          vm => vm.IsInstalled,
          v => v.Icon.Source,
          isInstalled =>
          {
            // Recomputed only when IsInstalled changes; the type is read from the current
            // ViewModel at that moment, so the icon switches between the color and gray image of
            // the same extension.
            return MapIcon ( ViewModel.Type.ToTile () , isInstalled );
          } )
          .DisposeWith ( d );

        this.OneWayBind ( ViewModel,
          vm => vm.Type,
          v => v.MainTextBlock.Text,
          type =>
          {
            // Types that MapTitle does not list give a null title.
            return MapTitle ( type.ToTile () );
          } )
          .DisposeWith ( d );
        
        this.OneWayBind ( ViewModel,
            vm => vm.ShortVersionDesc,
            v => v.VersionTextBlock.Text )
          .DisposeWith ( d );
        
        this.OneWayBind ( ViewModel,
            vm => vm.LongVersionDesc,
            v => v.VersionPopupTextBlock.Text )
          .DisposeWith ( d );
        
        // handle popup opening
        this.WhenAnyValue ( v => v.VersionTextBlock.IsMouseOver )
          .Subscribe ( async isMouseOverTB =>
          {
            // No popup unless IsTrimmed reports true or the view model forces the long text; with
            // a null ViewModel the comparison is false, so the hover logic below still runs.
            if ( !VersionTextBlock.IsTrimmed () && ViewModel?.ForceShowLongVersionDesc == false)
              return;
            
            if ( isMouseOverTB )
            {
              // Opens at once, so the pointer can move onto the popup before the delayed close
              // checks for it.
              VersionPopup.IsOpen = true;
            }
            else
            {
              // wait a few Milliseconds before closing popup to prevent flickering/closing if moving from TextBlock to popup
              await CloseVersionPopupAsync();
            }
          })
          .DisposeWith ( d );
        
        // handle popup closing
        this.WhenAnyValue ( v => v.VersionPopup.IsMouseOver )
          .Subscribe (async isMouseOverPopup =>
          {
            // Entering the popup is ignored here; only leaving it starts the same delayed close.
            if ( !isMouseOverPopup )
            {
              await CloseVersionPopupAsync();
            }
          })
          .DisposeWith ( d );

        // handle bubbling of the events because of the popup
        this.VersionTextBlock.Events ().MouseLeftButtonDown.Subscribe ( e =>
          {
            // Re-raises the same mouse event args from RootBorder, so the click reaches the
            // RootBorder subscription below and starts the install command, as a click elsewhere
            // on the tile does.
            RootBorder.RaiseEvent ( e );
          } )
          .DisposeWith ( d );

        
        RootBorder.Events ()
              .MouseLeftButtonDown
          .Select ( _ =>
          {
            // The click args are dropped and Unit.Default is passed as the command parameter;
            // InvokeCommand only executes the command while its CanExecute is true.
            return Unit.Default;
          } )
          .InvokeCommand ( this, x => x.ViewModel!.InstallExtensionCommand )
          .DisposeWith ( d );

        this.BindInteraction ( ViewModel,
              vm => vm.ShowMessageInteraction,
              context =>
              {
                // Observable.Start runs the dialog on RxApp.MainThreadScheduler, since message
                // boxes need the UI thread, and the returned observable completes once the dialog
                // closes.
                return Observable.Start ( () =>
                {
                  if ( context.Input.IsInstalled )
                  {
                    // Installed extension: a plain information box with only an OK button.
                    MessageBoxes.Show (
                      this.GetWindow (),
                      context.Input.Message,
                      context.Input.Caption,
                      MessageBoxButton.OK
                    );
                  }
                  else if ( !string.IsNullOrWhiteSpace ( context.Input.DownloadUrl ) )
                  {
                    // Not installed but a download URL exists: an error box with OK and Cancel;
                    // only OK opens the URL through ProcessHelper.StartAndDispose.
                    if ( MessageBoxes.ShowError (
                          this.GetWindow (),
                          MessageBoxButton.OKCancel,
                          context.Input.Message,
                          context.Input.Caption
                        ) == MessageBoxResult.OK )
                    {
                      ProcessHelper.StartAndDispose ( context.Input.DownloadUrl );
                    }
                  }
                  else
                  {
                    // Not installed and no usable URL: an error box only, with no download offer.
                    MessageBoxes.ShowError (
                      this.GetWindow (),
                      context.Input.Message,
                      context.Input.Caption
                    );
                  }

                  // The output is Unit whatever button was pressed, so the view model's
                  // interaction call completes after every branch.
                  context.SetOutput ( Unit.Default );
                }, RxApp.MainThreadScheduler );
              } )
          .DisposeWith ( d );
      } );
    }

    /// <summary>
    /// Create an ImageSource for the icon image with the provided type.
    /// </summary>
    private ImageSource? MapIcon ( ExtensionTypes type , bool isInstalled )
    {
      var path = "";
      // Each type picks a color image when installed and a gray one otherwise;
      // CitrixRemoteExecutor reuses the Citrix images.
      switch ( type )
      {
        case ExtensionTypes.Google:
          if ( isInstalled )
            path = "pack://application:,,,/Studio;component/Icons/google_color.png";
          else
            path = "pack://application:,,,/Studio;component/Icons/google_gray.png";
          break;
        case ExtensionTypes.Mozilla:
          if ( isInstalled )
            path = "pack://application:,,,/Studio;component/Icons/mozilla_color.png";
          else
            path = "pack://application:,,,/Studio;component/Icons/mozilla_gray.png";
          break;
        case ExtensionTypes.Yandex:
          if ( isInstalled )
            path = "pack://application:,,,/Studio;component/Icons/yandex_color.png";
          else
            path = "pack://application:,,,/Studio;component/Icons/yandex_gray.png";
          break;
        case ExtensionTypes.Selenium:
          if ( isInstalled )
            path = "pack://application:,,,/Studio;component/Icons/selenium_color.png";
          else
            path = "pack://application:,,,/Studio;component/Icons/selenium_gray.png";
          break;
        case ExtensionTypes.RDP:
          if ( isInstalled )
            path = "pack://application:,,,/Studio;component/Icons/windows_rdp_color.png";
          else
            path = "pack://application:,,,/Studio;component/Icons/windows_rdp_gray.png";
          break;
        case ExtensionTypes.Citrix:
          if ( isInstalled )
            path = "pack://application:,,,/Studio;component/Icons/citrix_color.png";
          else
            path = "pack://application:,,,/Studio;component/Icons/citrix_gray.png";
          break;
        case ExtensionTypes.CitrixRemoteExecutor:
          if ( isInstalled )
            path = "pack://application:,,,/Studio;component/Icons/citrix_color.png";
          else
            path = "pack://application:,,,/Studio;component/Icons/citrix_gray.png";
          break;
        case ExtensionTypes.Java:
          if ( isInstalled )
            path = "pack://application:,,,/Studio;component/Icons/java_color.png";
          else
            path = "pack://application:,,,/Studio;component/Icons/java_gray.png";
          break;
      }

      // ImageSourceConverter turns the pack URI into an image from the Studio assembly's
      // resources; the as cast gives null if the converted object is not an ImageSource.
      return new ImageSourceConverter ().ConvertFromString ( path ) as ImageSource;
    }

    /// <summary>
    /// Maps a type to its localized settings-screen title; Selenium uses the web-driver install
    /// text, and any type not listed gives null.
    /// </summary>
    private string? MapTitle ( ExtensionTypes type )
    {
      switch ( type )
      {
        case ExtensionTypes.Google:
          return LocalizationUI.UIElements.SettingsScreen_ChromeExtensionStackPanel;
        case ExtensionTypes.Mozilla:
          return LocalizationUI.UIElements.SettingsScreen_FirefoxExtensionStackPanel;
        case ExtensionTypes.Yandex:
          return LocalizationUI.UIElements.SettingsScreen_YandexExtensionStackPanel;
        case ExtensionTypes.Java:
          return LocalizationUI.UIElements.SettingsScreen_JavaExtensionStackPanel;
        case ExtensionTypes.Selenium:
          return LocalizationUI.UIElements.SettingsScreen_InstallWebDrivers;
        case ExtensionTypes.RDP:
          return LocalizationUI.UIElements.SettingsScreen_RDPPlugInStackPanel;
        case ExtensionTypes.Citrix:
          return LocalizationUI.UIElements.SettingsScreen_CitrixPlugInStackPanel;
        case ExtensionTypes.CitrixRemoteExecutor:
          return LocalizationUI.UIElements.SettingsScreen_CitrixRemoteExecutorExtensionStackPanel;
        default:
          return null;
      }
    }
    
    private async Task CloseVersionPopupAsync()
    {
      // The 500 ms gap gives the pointer time to travel from the text onto the popup.
      await Task.Delay(500);
      // The popup stays open if the pointer is over it when the delay ends.
      if ( !VersionPopup.IsMouseOver )
      {
        VersionPopup.IsOpen = false;
      }
    }
  }

}
