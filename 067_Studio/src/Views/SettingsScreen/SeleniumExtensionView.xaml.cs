/*
 * Binds a settings-screen tile for the Selenium browser extension to its view model while the view
 * is active. The installed flag picks a colour or grey icon, and the short and long version texts
 * fill a label and a popup. A left click on the root border runs the install command, and a view
 * model request opens the web driver manager as a modal dialog. The popup opens while the label is
 * hovered and closes after a delay once the pointer is off it. All subscriptions are disposed on
 * deactivation.
 */
using ReactiveUI;
using Studio.ViewModels.SettingsScreen;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI;

namespace Studio.Views.SettingsScreen
{
    public partial class SeleniumExtensionView : ReactiveUserControl<SeleniumExtensionProviderViewModel>
    {

        public SeleniumExtensionView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Icon
                this.WhenAnyValue(v => v.ViewModel!.IsInstalled)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Select(isInstalled => MapIcon(isInstalled))
                    .BindTo(this, v => v.Icon.Source)
                    .DisposeWith(d);

                // Version
                this.WhenAnyValue(v => v.ViewModel!.ShortVersionDesc)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .BindTo(this, v => v.VersionTextBlock.Text)
                    .DisposeWith(d);

                this.WhenAnyValue(v => v.ViewModel!.LongVersionDesc)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .BindTo(this, v => v.VersionPopupTextBlock.Text)
                    .DisposeWith(d);

                this.WhenAnyValue(v => v.VersionTextBlock.IsMouseOver)
                    .Subscribe(async isMouseOverTB =>
                    {
                        // The popup is skipped only when the label shows its full text and there
                        // is no long description; if either condition fails, hovering opens it.
                        if (!UI.Extensions.IsTrimmed(VersionTextBlock) && string.IsNullOrEmpty(ViewModel?.LongVersionDesc))
                        {
                            return;
                        }

                        if (isMouseOverTB)
                        {
                            VersionPopup.IsOpen = true;
                        }
                        else
                        {
                            // Closing is deferred so the pointer can move from the label onto the
                            // popup without the popup vanishing.
                            await CloseVersionPopupAsync();
                        }
                    })
                    .DisposeWith(d);

                // Leaving the popup triggers the same delayed close.
                this.WhenAnyValue(v => v.VersionPopup.IsMouseOver)
                    .Subscribe(async isMouseOverPopup =>
                    {
                        if (!isMouseOverPopup)
                        {
                            await CloseVersionPopupAsync();
                        }
                    })
                    .DisposeWith(d);

                // Left clicks on the label are re-raised on the root border, so clicking the
                // version text also reaches the install command below.
                VersionTextBlock.Events().MouseLeftButtonDown
                .Subscribe(e => RootBorder.RaiseEvent(e))
                .DisposeWith(d);

                RootBorder.Events().MouseLeftButtonDown.Select(_ => System.Reactive.Unit.Default)
                    .InvokeCommand(this, x => x.ViewModel!.InstallExtensionCommand)
                    .DisposeWith(d);

                // Answers the view model's request on the main thread by showing the web driver
                // manager as a modal dialog owned by this window, then completes the interaction
                // with Unit.
                this.BindInteraction(ViewModel, vm => vm.ShowWebDriverManager, context => Observable.Start(() =>
                {
                    new WebDriverManagerView { Owner = this.GetWindow() }.ShowDialog();
                    context.SetOutput(System.Reactive.Unit.Default);
                }, RxApp.MainThreadScheduler)).DisposeWith(d);
            });
        }

        private ImageSource? MapIcon(bool isInstalled)
        {
            var iconPath = string.Empty;
            if (isInstalled)
            {
                iconPath = "pack://application:,,,/Studio;component/Icons/selenium_color.png";
            }
            else
            {
                iconPath = "pack://application:,,,/Studio;component/Icons/selenium_gray.png";
            }

            return new ImageSourceConverter().ConvertFromString(iconPath) as ImageSource;
        }

        private async Task CloseVersionPopupAsync()
        {
            // This is a 500 ms grace period; the popup is closed only if the pointer is not over
            // it when the delay ends.
            await Task.Delay(500);

            if (!VersionPopup.IsMouseOver)
            {
                VersionPopup.IsOpen = false;
            }
        }
    }
}
