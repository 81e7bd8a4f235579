/*
 * Builds the settings screen for SettingsScreenViewModel. It first fills the enum combo boxes with
 * display strings, and sets ranges and feature-gated visibility. On activation it binds each
 * setting two-way, converting enum values to display strings and back, and derives enabled or
 * visibility state from related settings. It also wires commands and dialog interactions, and
 * tracks IApplicationSettings updates to enable the comments height box. Every binding registered
 * with d is disposed when the view deactivates.
 */
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using UI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using UI.Windows;
using Studio.Settings;
using Studio.ViewModels.SettingsScreen;
using System.Reactive;
using System.Windows.Controls;
using VALVINOR.Enums;
using Splat;

namespace Studio.Views.SettingsScreen;

public partial class SettingsScreenView : ReactiveUserControl<SettingsScreenViewModel>
{
    public SettingsScreenView()
    {
        // Controls from the XAML exist only after this call, so every later line depends on it
        // running first.
        InitializeComponent();

        // Items must be filled before the bindings below push a display string into SelectedItem;
        // otherwise the value may have no matching item to select.
        InitializeComboBoxes();
        
        // Limits the font scale to between 0.25 and 8.0.
        CodeEditorFontScaleUpDown.Minimum = 0.25;
        CodeEditorFontScaleUpDown.Maximum = 8.0;
            
        // The whole highlight-on-debug group appears only when the DebugHighlitingOnOff feature is
        // enabled. Collapsed removes it from the layout rather than leaving a gap.
        highileOnDebugStackPanel.Visibility = RpaFeatureManager.Default.IsEnabled(Features.DebugHighlitingOnOff) 
            ? Visibility.Visible 
            : Visibility.Collapsed;

        this.WhenActivated(d =>
        {
            // Going to the view, the converter turns the enum into its display string. Coming
            // back, it casts SelectedItem to string and parses it, which assumes the ItemsSource
            // items are strings. The other enum combo bindings below follow the same pattern.
            this.Bind(ViewModel, vm => vm.Language, v => v.LanguageComboBox.SelectedItem,
                    e => e.GetDisplayValue(), o => ((string)o).ConvertFromDisplayValue<Language>())
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.StatusLog, v => v.LogModeComboBox.SelectedItem,
                    e => e.GetDisplayValue(), o => ((string)o).ConvertFromDisplayValue<StatusLog>())
                .DisposeWith(d);

            // Only the On radio button carries the flag, so EnableAutoSave mirrors its IsChecked
            // state.
            this.Bind(ViewModel, vm => vm.EnableAutoSave, v => v.AutoSaveOnRadioButton.IsChecked)
                .DisposeWith(d);

            // The interval box is editable only while autosave is on.
            this.OneWayBind(ViewModel, vm => vm.EnableAutoSave, v => v.AutoSaveIntegerUpDown.IsEnabled)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.AutoSaveIntervalSeconds, v => v.AutoSaveIntegerUpDown.Value)
                .DisposeWith(d);
                
            this.Bind(ViewModel, vm => vm.InstallChromeExtensionFromCRX, v => v.InstallChromeExtensionFromCRXCheckBox.IsChecked)
                .DisposeWith(d);
            
            this.Bind(ViewModel, vm => vm.EnableAutoProjectAnalysis, v => v.AutoProjectAnalysisCheckBox.IsChecked)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.ScriptViewVariant,
                v => v.ScriptViewVariantComboBox.SelectedItem,
                e => e.GetDisplayValue(),
                o => ((string)o).ConvertFromDisplayValue<ScriptViewVariant>()).DisposeWith(d);

            // Hidden, unlike Collapsed, keeps the panel's space, so the layout does not shift when
            // the variant changes. The panel is visible only for Scenario.
            this.OneWayBind(ViewModel, vm => vm.ScriptViewVariant,
                v => v.StringsDisplayModeStackPanel.Visibility,
                mode => (mode == ScriptViewVariant.Scenario)
                        ? Visibility.Visible
                        : Visibility.Hidden)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.StringsDisplayMode,
                    v => v.StringsDisplayModeComboBox.SelectedItem,
                    e => e.GetDisplayValue(),
                    o => ((string)o).ConvertFromDisplayValue<StringsDisplayMode>())
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.CollapseMode, v => v.CollapseStudioModeComboBox.SelectedItem,
                    e => e.GetDisplayValue(), o => ((string)o).ConvertFromDisplayValue<CollapseMode>())
                .DisposeWith(d);

            // The check box shows true only for OnSceenarioStart. Writing back maps checked to
            // OnSceenarioStart and unchecked to Off. Any other enum value therefore shows as
            // unchecked and becomes Off once the box is toggled.
            this.Bind(ViewModel, vm => vm.LogClearingMode,
                    v => v.LogClearingModeCheckBox.IsChecked,
                    mode => mode == LogClearingMode.OnSceenarioStart,
                    isChecked => isChecked.Value ? LogClearingMode.OnSceenarioStart : LogClearingMode.Off)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.PauseOnScriptException,
                    v => v.PauseOnScriptExceptionModeComboBox.SelectedItem,
                    e => e.GetDisplayValue(),
                    o => ((string)o).ConvertFromDisplayValue<VALVINOR.Engine.Enums.PauseOnScriptExceptionMode>())
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.PauseOnScriptExceptionHandlingMode,
                    v => v.PauseOnScriptExceptionHandlingModeComboBox.SelectedItem,
                    e => e.GetDisplayValue(),
                    o => ((string)o).ConvertFromDisplayValue<VALVINOR.Engine.Enums.PauseOnScriptExceptionHandlingMode>())
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.TypeOfDebug,
                    v => v.TypeOfDebugComboBox.SelectedItem,
                    e => e.GetDisplayValue(),
                    o => ((string)o).ConvertFromDisplayValue<TypeOfDebug>())
                .DisposeWith(d);
                
            this.Bind(ViewModel, vm => vm.UploadMasterFormatArchive,
                    v => v.UploadMasterFormatArchiveCombobox.SelectedItem,
                    e => e.GetDisplayValue(),
                    o => ((string)o).ConvertFromDisplayValue<UploadMasterFormatArchive>())
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.HideWindowWhenXPathCheckIsActive,
                    v => v.HideWindowWhenXPathCheckIsActiveCheckBox.IsChecked)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.CodeEditorFontScale,
                    v => v.CodeEditorFontScaleUpDown.Value)
                .DisposeWith(d);

             // The millisecond field below is enabled only while this check box is on.
             this.Bind(ViewModel, vm => vm.EnableHighliteOnDebug,
                    v => v.highliteOnDebugCheckBox.IsChecked)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.EnableHighliteOnDebug, v => v.highlitingMilleconds.IsEnabled)
                .DisposeWith(d);            

             this.Bind(ViewModel, vm => vm.HighlitingMilleconds,
                    v => v.highlitingMilleconds.Value)                   
                .DisposeWith(d);

            // The handling-mode panel is collapsed whenever pausing on script exceptions is Off.
            this.OneWayBind(ViewModel, vm => vm.PauseOnScriptException,
                v => v.PauseOnScriptExceptionHandlingModePanel.Visibility,
                    mode => (mode == VALVINOR.Engine.Enums.PauseOnScriptExceptionMode.Off) 
                        ? Visibility.Collapsed 
                        : Visibility.Visible)
                .DisposeWith(d);
            
            this.Bind(ViewModel, vm => vm.CommentsDisplayMode,
                    v => v.CommentsDisplayComboBox.SelectedItem,
                    e => e.GetDisplayValue(),
                    o => ((string)o).ConvertFromDisplayValue<CommentsDisplayMode>())
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.CommentsHeight,
                    v => v.CommentsHeightIntegerUpDown.Value)
                .DisposeWith(d);
                
            // In Autoscrambling mode the comments display choice is locked.
            this.OneWayBind(ViewModel, vm => vm.StringsDisplayMode,
                    v => v.CommentsDisplayComboBox.IsEnabled,
                    mode => mode != StringsDisplayMode.Autoscrambling)
                .DisposeWith(d);

            // The settings service comes from the Splat locator. The two streams below read it
            // directly, so they follow saved settings, not unsaved view-model edits.
            var settings = VALVINOR.Extensions.ResolverExtensions.GetRequiredService<IApplicationSettings>(Locator.Current);

            // FromEventPattern attaches a handler on subscription. Publish().RefCount() lets both
            // derived streams share one handler, which is removed when the last subscriber
            // disposes.
            var settingsUpdatedObs = Observable
                .FromEventPattern(
                    handler => { settings.SettingsUpdated += handler; },
                    handler => { settings.SettingsUpdated -= handler; })
                .Publish()
                .RefCount();

            // StartWith emits the current value at once, so CombineLatest below has a value before
            // any update arrives. DistinctUntilChanged drops updates that leave this setting
            // unchanged.
            var commentsDisplayModeObs = settingsUpdatedObs
                .Select(_ => settings.CommentsDisplayMode)
                .StartWith(settings.CommentsDisplayMode)
                .DistinctUntilChanged();
            
            // The height box is enabled only when strings mode is not Autoscrambling and comments
            // mode is Text. For example, Autoscrambling with Text gives false, and Plain-strings
            // mode with Text gives true. ObserveOn makes the IsEnabled write run on the UI thread
            // whatever thread raises SettingsUpdated.
            var commentsTextEnabled = settingsUpdatedObs
                .Select(_ => settings.StringsDisplayMode)
                .StartWith(settings.StringsDisplayMode)
                .DistinctUntilChanged()
                .CombineLatest(commentsDisplayModeObs, 
                               (stringMode, commentMode) => 
                                    stringMode != StringsDisplayMode.Autoscrambling 
                                    && commentMode == CommentsDisplayMode.Text)
                .ObserveOn(RxApp.MainThreadScheduler)
                .BindTo(CommentsHeightIntegerUpDown, x => x.IsEnabled)
                .DisposeWith(d);
            
            // Each extension presenter receives its child view model as Content; the remaining
            // presenters below follow the same pattern.
            this.OneWayBind(ViewModel, vm => vm.GoogleChromeExtensionVM,
                    v => v.GoogleExtensionPresenter.Content)
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, vm => vm.MozillaFirefoxExtensionVM,
                    v => v.MozillaExtensionPresenter.Content)
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, vm => vm.YandexBrowserExtensionVM,
                    v => v.YandexExtensionPresenter.Content)
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, vm => vm.JavaExtensionVM,
                    v => v.JavaExtensionPresenter.Content)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.SeleniumExtensionVM,
                    v => v.SeleniumExtensionPresenter.Content)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.WindowsRdpExtensionVM,
                    v => v.WindowsRdpExtensionPresenter.Content)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.CitrixExtensionVM,
                    v => v.CitrixExtensionPresenter.Content)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.CitrixRemoteExecutorExtensionVM,
                    v => v.CitrixRemoteExecutorExtensionPresenter.Content)
                .DisposeWith(d);

            // Both close buttons run the same ReturnToPreviousScreen command.
            this.BindCommand(ViewModel, vm => vm.ReturnToPreviousScreen, v => v.TopCloseButton)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.ReturnToPreviousScreen, v => v.BottomCloseButton)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.ResetLayout, v => v.LayoutResetButton)
                .DisposeWith(d);

            // Shows the language-changed message owned by this window. It then sets a Unit output
            // so the view model's handling of the interaction can complete.
            this.BindInteraction(
                ViewModel,
                vm => vm.NotifyAboutLanguageChanges,
                context =>
                {
                    MessageBoxes.Show(this.GetWindow(), LocalizationUI.Messages.MessageBox_SettingsScreen_LanguageChanged);
                    context.SetOutput(System.Reactive.Unit.Default);

                    return Observable.Return(System.Reactive.Unit.Default);
                });

            // Directory selection for all three directory commands is answered by
            // HandleSelectDirectoryInteraction.
            this.BindInteraction(
                    ViewModel,
                    vm => vm.ShowSelectDirectoryDialogInteraction,
                    HandleSelectDirectoryInteraction)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.SelectScriptDirectoryCommand, v => v.selectScriptDirectoryButton)
               .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.SelectProjectDirectoryCommand, v => v.selectProjectDirectoryButton)
               .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.SelectRepositoryDirectoryCommand, v => v.selectRepositoryDirectoryButton)
               .DisposeWith(d);

            // The path text boxes bind two-way, so paths can also be typed by hand.
            this.Bind(ViewModel, vm => vm.ScriptDefaultDirectoryPath, v => v.scriptDirectoryPathTextBox.Text)
               .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.ProjectDefaultDirectoryPath, v => v.projectDirectoryPathTextBox.Text)
               .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.RepositoryDefaultDirectoryPath, v => v.repositoryDirectoryPathTextBox.Text)
               .DisposeWith(d);
        });
    }

    /// <summary>
    /// Each pair links a combo box to the enum whose display values it lists. The type here has to
    /// match the ConvertFromDisplayValue type used in that combo's binding, or parsing the selected
    /// string back will not produce the bound enum.
    /// </summary>
    private void InitializeComboBoxes()
    {
        // Заполнить выпадающие списки статическими данными.
        (ComboBox comboBox, Type type)[] comboBoxEnumTypes =
        {
            (LanguageComboBox, typeof(Language)),
            (ScriptViewVariantComboBox, typeof(ScriptViewVariant)),
            (LogModeComboBox, typeof(StatusLog)),
            (StringsDisplayModeComboBox, typeof(StringsDisplayMode)),
            (CollapseStudioModeComboBox, typeof(CollapseMode)),
            (PauseOnScriptExceptionModeComboBox, typeof(VALVINOR.Engine.Enums.PauseOnScriptExceptionMode)),
            (PauseOnScriptExceptionHandlingModeComboBox, typeof(VALVINOR.Engine.Enums.PauseOnScriptExceptionHandlingMode)),
            (TypeOfDebugComboBox, typeof(TypeOfDebug)),
            (UploadMasterFormatArchiveCombobox, typeof(UploadMasterFormatArchive)),
            (CommentsDisplayComboBox, typeof(CommentsDisplayMode))
        };

        foreach ((ComboBox comboBox, Type type) in comboBoxEnumTypes)
        {
            // Runs once per pair, replacing any items set in XAML.
            comboBox.ItemsSource = type.GetDisplayValues();
        }
    }
    
    /// <summary>
    /// Runs synchronously on the calling thread and returns an already completed Unit observable.
    /// It reports the chosen folder path through the context output.
    /// </summary>
    private IObservable<Unit> HandleSelectDirectoryInteraction(IInteractionContext<Unit, string> context)
    {
        var vistaFolderBrowserDialog = new Ookii.Dialogs.Wpf.VistaFolderBrowserDialog();

        // ShowDialog returns a nullable bool, and only true counts as a choice. Cancelling or
        // closing the dialog yields a null output, which the view model must treat as no
        // selection.
        string selectedPath = vistaFolderBrowserDialog.ShowDialog() == true
                ? vistaFolderBrowserDialog.SelectedPath
                : null;

        context.SetOutput(selectedPath);

        return Observable.Return(Unit.Default);
    }
}
