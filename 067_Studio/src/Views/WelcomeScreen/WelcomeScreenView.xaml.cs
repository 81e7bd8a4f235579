/*
 * Wires the welcome screen's controls to its view model for as long as the view is active: search
 * text, sort choice, the recent items list, command buttons, the loading indicator and the license
 * panels. Every subscription is created inside WhenActivated and added to the activation's
 * disposable, so all of them are released when the view deactivates. The product version is read
 * from the App assembly's file version info and written into the view model, and a one-way binding
 * then shows it again. The file selection interaction is answered with a modal open-file dialog,
 * and license data becomes display text through a static formatter.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using QLicense;
using ReactiveUI;
using Studio.Core;
using Studio.ViewModels.DialogHosts;
using Studio.ViewModels.WelcomeScreen;
using Studio.Views.Dialogs;
using UI;

namespace Studio.Views.WelcomeScreen
{
    public partial class WelcomeScreenView : ReactiveUserControl<WelcomeScreenViewModel>
    {
        public WelcomeScreenView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Observable.Return emits a single value, so the version is computed once per
                // activation. It is written to ViewModel.ProductVersion rather than to the text
                // block, and the one-way binding below is what displays it.
                Observable.Return(typeof(App).Assembly)
                    .Select(a => FileVersionInfo.GetVersionInfo(a.Location).ProductVersion)
                    .BindTo(this, v => v.ViewModel.ProductVersion)
                    .DisposeWith(d);

                this.Bind(ViewModel, vm => vm.SearchQuery, v => v.SearchQueryTextBox.Text)
                    .DisposeWith(d);

                this.Bind(ViewModel, vm => vm.SelectedSortType, v => v.SortTypeSelector.SelectedItem)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.SortTypes, v => v.SortTypeSelector.ItemsSource)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.StoryItems, v => v.RecentItems.ItemsSource)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.ProductVersion, v => v.ProductVersionTextBlock.Text)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.OpenFile, v => v.OpenFileButton)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.CreateNewScriptCommand, v => v.CreateNewScriptButton)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.CreateNewProjectCommand, v => v.CreateNewProjectButton)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.ShowAboutProductViewCommand, v => v.ShowAboutProductViewBtn)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.ConnectToMasterCommand, v => v.ConnectToMasterBtn)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.ConnectToGptCommand, v => v.ConnectToGptBtn)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.OpenSettingsCommand, v => v.OpenSettingsBtn)
                    .DisposeWith(d);
                
                this.BindCommand(ViewModel, vm => vm.OpenHotkeyCommand, v => v.OpenHotkeyBtn)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.CreateNew, v => v.ShowScriptAndProjectDescBtn)
                    .DisposeWith(d);
                    

                this.BindCommand(ViewModel, vm => vm.ReturnToPreviousScreen, v => v.BackToProjectBtn)
                    .DisposeWith(d);
                
                this.BindCommand(ViewModel, vm => vm.CloneRepositoryViewCommand, 
                        v => v.CloneRepositoryButton)
                    .DisposeWith(d);

   
                
                // Interactions
                this.BindInteraction(ViewModel, vm => vm.ShowSingleFileSelectionDialogInteraction, ShowSingleFileSelectionDialogHandler)
                    .DisposeWith(d);
                
                // The file creation interaction handlers share the same activation lifetime as the
                // bindings above.
                this.BindFileCreationInteraction(ViewModel)
                    .DisposeWith(d);

                // WhenAnyObservable follows whichever observable the current ViewModel exposes and
                // switches over if ViewModel is replaced. The three pipelines below each subscribe
                // to it separately.
                var isLoading = this.WhenAnyObservable(v => v.ViewModel.IsLoadingProjectScreen);
                
                isLoading.Select(isLoading => isLoading ? Visibility.Visible : Visibility.Collapsed)
                    .BindTo(this, v => v.busyIndicator.Visibility)
                    .DisposeWith(d);
                
                isLoading.Select(isLoading => isLoading ? Cursors.Wait : Cursors.Arrow)
                    .BindTo(this, v => v.Cursor)
                    .DisposeWith(d);
                            
                // Only true values pass, so the loading text is set when loading starts. When
                // loading ends, the old text stays but the indicator is collapsed by the binding
                // above.
                isLoading.Where(isLoading => isLoading)
                    .Select(_ => Studio.LocalizationUI.UIElements.WelcomeScreen_Status_Loading)
                    .BindTo(this, v => v.busyIndicator.busyIndicatorTextBlock.Text)
                    .DisposeWith(d);
                
                
                
                
                this.BindCommand(ViewModel, vm => vm.AddLicenseCommand, v => v.AddLicenseBtn)
                    .DisposeWith(d);

                // No converter is given, so the bool goes through ReactiveUI's default
                // boolean-to-visibility conversion, which maps true to Visible.
                this.OneWayBind(ViewModel, vm => vm.CanAddLicense,
                        v => v.AddLicenseStackPanel.Visibility)
                    .DisposeWith(d);

                // The inverted mapping ensures exactly one of the two license panels is visible at
                // any moment.
                this.OneWayBind(ViewModel, vm => vm.CanAddLicense, v => v.DisplayLicenseStackPanel.Visibility,
                        x => x ? Visibility.Collapsed : Visibility.Visible)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.LicenseInfo, v => v.LicenseContentTextBlock.Text, LicenseInfoFormatter)
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// Any status other than VALID shows the demo-mode label, whatever the entity holds. Entity
        /// is only read for valid licenses.
        /// </summary>
        private static string LicenseInfoFormatter(LicenseInfo licenseInfo)
        {
            if (licenseInfo.Status != LicenseStatus.VALID)
            {
                return Studio.LocalizationUI.UIElements.AboutWindow_LicenseContentLabel_DemoMode;
            }

            var verifiedLabel = Studio.LocalizationUI.UIElements.AboutWindow_LicenseContentLabel_VerifiedMode;
            // StopDate is treated as exclusive, so the label shows the day before it as the last
            // licensed day, formatted as a short date in the current culture.
            var lastDay = licenseInfo.Entity.StopDate.AddDays(-1);
            return verifiedLabel + lastDay.ToShortDateString();
        }
        
        private IObservable<Unit> ShowSingleFileSelectionDialogHandler(IInteractionContext<Unit,string> interaction)
        {
            var dialog = new Ookii.Dialogs.Wpf.VistaOpenFileDialog
            {
                Filter = LocalizationUI.UIElements.OpenFileDialog_Filter, Multiselect = false,
            };

            // ShowDialog returns a nullable bool, and only true counts as a selection. Cancelling
            // or closing the dialog gives false or null.
            var result = dialog.ShowDialog(this.GetWindow());

            var path = result == true ? dialog.FileName : null;
            
            // The interaction's output is the chosen path, or null when nothing was chosen, so
            // callers must handle null.
            interaction.SetOutput(path);

            // A single Unit completes the handler synchronously after the modal dialog has closed.
            return Observable.Return(Unit.Default);
        }
    }
}
