/*
 * Main window of a WPF converter: it builds its view model from settings resolved through Splat,
 * then on each activation binds the file path, error text, parse statistics, language choice and
 * commands, and answers the view model's interactions with file and folder pickers and message
 * boxes. When a parsing result arrives, BuildStatBlock renders it as XAML markup that is parsed
 * back into inlines for two text blocks, and fills two grids of unrecognized activities and types.
 * A combo box handler turns the choice of a placeholder item into a type browser dialog over every
 * type in the AppDomain, which is enumerated lazily. All activation bindings are disposed together
 * on deactivation.
 */
using VALVINOR.Extensions;
using Core.Models;
using Core.Models.Execution;
using Core.Models.Execution.Report.Collector;
using Core.Models.Execution.Report.DiagnosticExport;
using Core.Models.Execution.Report.DiagnosticExport.v107;
using Microsoft.Win32;
using MiraLia.Extensions;
using MiraLia.Properties;
using MiraLia.Settings;
using MiraLia.ViewModels;
using ProjectConvertor.Core.Parse;
using ProjectConvertor.Core.Save;
using ReactiveUI;
using Splat;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Serialization;
using UI;
using UI.Assistive;
using static UI.Assistive.TypesManager;
using UI.Services.Interactions;
using UI.Validations.Validator;
using UI.ViewModels.TypeBrowser;
using UI.Views.TypeBrowser;
using WWFConverter.UIPathParser.ParsingResult;
using static Core.Models.Execution.Constants;

namespace MiraLia.Views
{
    public partial class MainWindow : ReactiveWindow<MainViewModel>
    {
        public MainWindow()
        {
            InitializeComponent();
            // The label shows the word "Converter" with the product version on the next line;
            // ProductVersion comes from the WinForms Application class.
            Window_Title_Label.Content = "Converter " + Environment.NewLine + " " + System.Windows.Forms.Application.ProductVersion;

            // The view model is assigned before WhenActivated runs, so every binding below finds a
            // non-null ViewModel.
            ViewModel = new MainViewModel(Locator.Current.GetRequiredService<IConverterApplicationSettings>());

            // Each binding is added to the disposable s, so all of them are torn down on
            // deactivation and created again on the next activation.
            this.WhenActivated(s =>
            {
                this.OneWayBind(ViewModel,
                    vm => vm.FilePath,
                    v => v.ProjectFilePath_TextBox.Text)
                    .DisposeWith(s);

                // ObserveOnDispatcher moves the assignment to the UI dispatcher, so ErrorText may
                // change on another thread without a cross-thread access error on the label.
                this.WhenAnyValue(v => v.ViewModel.ErrorText)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.ErrorText_TextBlock.Content)
                    .DisposeWith(s);

                this.OneWayBind(ViewModel,
                    vm => vm.ErrorIsVisible,
                    v => v.ErrorText_TextBlock.Visibility)
                    .DisposeWith(s);

                // Maps ParsingResult to a bool that is true once a result exists; BindTo converts
                // it to Visibility, so the Convert button and the stats panel stay hidden until
                // parsing yields a result.
                var statsAreAvailableObservable = this.WhenAnyValue(v => v.ViewModel.ParsingResult, (AbstractParsingResult stat) => stat != null);


                statsAreAvailableObservable
                    .BindTo(this, v => v.Convert_Button.Visibility)
                    .DisposeWith(s);

                statsAreAvailableObservable
                    .BindTo(this, v => v.Stats.Visibility)
                    .DisposeWith(s);

                this.Bind(ViewModel,
                    vm => vm.AddComments,
                    v => v.AddComments.IsChecked)
                    .DisposeWith(s);

                this.Bind(ViewModel,
                    vm => vm.AddCommentStep,
                    v => v.AddCommentStep.IsChecked)
                    .DisposeWith(s);

                // WhereNotNull means a null ParsingResult leaves the previous statistics on
                // screen; only a new non-null result rebuilds them.
                this.WhenAnyValue(v => v.ViewModel.ParsingResult)
                    .WhereNotNull()
                    .Subscribe(BuildStatBlock)
                    .DisposeWith(s);

                this.OneWayBind(ViewModel,
                    vm => vm.LanguageViewModels,
                    v => v.languageComboBox.ItemsSource)
                .DisposeWith(s);

                this.Bind(ViewModel,
                    vm => vm.SelectedLanguageViewModel,
                    v => v.languageComboBox.SelectedItem)
                .DisposeWith(s);

                var errorIsVisibleObservable = this.WhenAnyValue(v => v.ViewModel.ErrorIsVisible);
                var parsingIsExecutedObservable = this.WhenAnyObservable(v => v.ViewModel.ParseProjectScript.IsExecuting);
                var convertingIsExecutedObservable = this.WhenAnyObservable(v => v.ViewModel.ConvertProject.IsExecuting);

                // CombineLatest emits only after all three sources have produced a value; an error
                // wins over work in progress, so an error shown during parsing gives red, parsing
                // alone gives yellow, and an idle state with no error gives transparent.
                errorIsVisibleObservable.CombineLatest(
                        parsingIsExecutedObservable,
                        convertingIsExecutedObservable,
                        (errorIsVisible, isParsing, isConverting) =>
                        {
                            if (errorIsVisible)
                            {
                                return Brushes.Red;
                            }

                            if (isParsing || isConverting)
                            {
                                return Brushes.Yellow;
                            }

                            return Brushes.Transparent;
                        })
                    .BindTo(this, x => x.IndicatorSymbol_Border.Background)
                    .DisposeWith(s);

                // If both commands run at once, the parsing message is shown; null clears the
                // label when neither runs.
                this.WhenAnyObservable(
                    v => v.ViewModel.ParseProjectScript.IsExecuting,
                    v => v.ViewModel.ConvertProject.IsExecuting,
                    (isParsing, isConverting) =>
                    {
                        if (isParsing)
                        {
                            return Properties.Resources.MainWindow_ParcingProcessing;
                        }

                        if (isConverting)
                        {
                            return Properties.Resources.MainWindow_ConvertingProcessing;
                        }

                        return null;
                    })
                    .BindTo(this, v => v.ParseLoading_TextBlock.Content)
                    .DisposeWith(s);

                // Observable.Start on the main thread scheduler runs the modal dialog on the UI
                // thread; the output is the chosen file path, or null when the dialog is
                // cancelled.
                this.BindInteraction(
                    ViewModel,
                    vm => vm.ShowFilePickerInteraction,
                    context => Observable.Start(() =>
                    {
                        string? path = null;
                        var openFileDialog = new OpenFileDialog();
                        openFileDialog.Filter = Properties.Resources.MainWindow_FilterFile;

                        if (openFileDialog.ShowDialog() == true)
                        {
                            path = openFileDialog.FileName;
                        }
                        context.SetOutput(path);
                    }, RxApp.MainThreadScheduler!))
                    .DisposeWith(s);

                // The folder dialog is disposed by the using block; the output is null unless the
                // user confirms with OK.
                this.BindInteraction(
                    ViewModel,
                    vm => vm.GetPathInteraction,
                    context => Observable.Start(() =>
                    {
                        string? path = null;

                        using (var folder = new System.Windows.Forms.FolderBrowserDialog())
                        {

                            if (folder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                path = folder.SelectedPath;
                            }
                        }

                        context.SetOutput(path);
                    }, RxApp.MainThreadScheduler!))
                    .DisposeWith(s);

                // The message box is owned by this window, so it stays above it; Unit is set as
                // output only after the user closes the box.
                this.BindInteraction(
                    ViewModel,
                    vm => vm.ShowProjectConversionSuccess,
                    context => Observable.Start(() =>
                    {
                        MessageBox.Show(this, Properties.Resources.MainWindow_Success, Title, MessageBoxButton.OK, MessageBoxImage.Information);
                        context.SetOutput(Unit.Default);
                    }, RxApp.MainThreadScheduler!))
                    .DisposeWith(s);

                this.BindInteraction(
                    ViewModel,
                    vm => vm.NotifyAboutLanguageChangeInteraction,
                    HandleNotifyAboutLanguageChangeInteraction)
                    .DisposeWith(s);

                this.BindCommand(
                    ViewModel,
                    vm => vm.OpenLogFolder,
                    v => v.LogsCatalog_Button)
                    .DisposeWith(s);

                this.BindCommand(
                    ViewModel,
                    vm => vm.SelectFile,
                    v => v.SelectFile_Button)
                    .DisposeWith(s);

                this.BindCommand(
                    ViewModel,
                    vm => vm.ConvertProject,
                    v => v.Convert_Button)
                    .DisposeWith(s);
            });
        }

        /// <summary>
        /// Clears the old statistics first, so each result fully replaces the previous one. A
        /// Project result fills the general block, the scripts block and both grids; a Script
        /// result fills only the scripts block and the grids; any other type leaves everything
        /// empty with zero counts.
        /// </summary>
        private void BuildStatBlock(AbstractParsingResult parsingResult)
        {
            GeneralStat_TextBlock.Inlines.Clear();
            ScriptsStat_TextBlock.Inlines.Clear();
            NotDetectedActivities_DataGrid.ItemsSource = null;
            NotDetectedTypes_DataGrid.ItemsSource = null;

            // Callers through the subscription never pass null, since it is filtered out upstream;
            // this guard covers direct calls.
            if (parsingResult is null)
            {
                return;
            }

            StringBuilder? generalXamlBuilder = null;
            StringBuilder? scriptXamlBuilder = null;

            if (parsingResult.Type == ParsingType.Project)
            {
                generalXamlBuilder = new StringBuilder();
                // Keys and values are escaped with SecurityElement.Escape so characters like & or
                // < in project data cannot break the XamlReader parse below.
                generalXamlBuilder.AppendLine("<TextBlock xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">");

                foreach (var keyValue in parsingResult.ProjectInformation)
                {
                    generalXamlBuilder.AppendLine($@"<Bold>{SecurityElement.Escape(keyValue.Key)}: </Bold> {SecurityElement.Escape(keyValue.Value)} <LineBreak/>");
                }

                generalXamlBuilder.AppendLine("</TextBlock>");

                scriptXamlBuilder = BuildScriptDataForTextBlock(parsingResult.ScriptsInformation);

                NotDetectedActivities_DataGrid.ItemsSource = parsingResult.NotDetectedActivities;
                NotDetectedTypes_DataGrid.ItemsSource = parsingResult.NotDetectedTypes;
            }
            else if (parsingResult.Type == ParsingType.Script)
            {
                scriptXamlBuilder = BuildScriptDataForTextBlock(parsingResult.ScriptsInformation);
                NotDetectedActivities_DataGrid.ItemsSource = parsingResult.NotDetectedActivities;
                NotDetectedTypes_DataGrid.ItemsSource = parsingResult.NotDetectedTypes;
            }

            // The counts are read back from the grids after ItemsSource is set; a grid with no
            // source has no items, so its count is 0.
            var notDetectedActivitiesCount = NotDetectedActivities_DataGrid?.Items?.Count ?? 0;
            var notDetectedTypesCount = NotDetectedTypes_DataGrid?.Items?.Count ?? 0;

            // The parent tab header switches to its second resource text when at least one
            // activity or type is unrecognized.
            if (notDetectedActivitiesCount > 0 || notDetectedTypesCount > 0)
            {
                Unrecognized_TabItem.Header = Properties.Resources.MainWindow_Unrecognized_TabItemContains;
            }
            else
            {
                Unrecognized_TabItem.Header = Properties.Resources.MainWindow_Unrecognized_TabItem;
            }

            // Each sub-tab header gets its count formatted into a resource string, for example 3
            // unrecognized activities and 0 types.
            UnrecognizedActivities_TabItem.Header = string.Format(Properties.Resources.MainWindow_Unrecognized_Activity, notDetectedActivitiesCount);
            UnrecognizedTypes_TabItem.Header = string.Format(Properties.Resources.MainWindow_Unrecognized_Type, notDetectedTypesCount);

            // When the builder is null the lifted comparison is false, so a Script result skips
            // the general block without a null check.
            if (generalXamlBuilder?.Length > 0)
            {
                // The markup is parsed into a temporary TextBlock, and its inlines are copied to a
                // list before being added to the visible text block.
                var generalInlines = (TextBlock)XamlReader.Parse(generalXamlBuilder.ToString());
                GeneralStat_TextBlock.Inlines.AddRange(generalInlines.Inlines.ToList());
            }

            if (scriptXamlBuilder?.Length > 0)
            {
                var scriptsInlines = (TextBlock)XamlReader.Parse(scriptXamlBuilder.ToString());
                ScriptsStat_TextBlock.Inlines.AddRange(scriptsInlines.Inlines.ToList());
            }
        }

        /// <summary>
        /// Each dictionary describes one script; entries with blank values are dropped and an extra
        /// LineBreak separates scripts. Angle brackets are stripped from values before escaping, so
        /// a value of "List&lt;int&gt;" appears as "Listint".
        /// </summary>
        private StringBuilder BuildScriptDataForTextBlock(
            List<IReadOnlyDictionary<string, string>> scriptStatsElements)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("<TextBlock xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">");

            foreach (var scriptStat in scriptStatsElements)
            {
                foreach (var keyValue in scriptStat)
                {
                    if (!string.IsNullOrWhiteSpace(keyValue.Value))
                    {
                        stringBuilder.AppendLine($@"<Bold>{SecurityElement.Escape(keyValue.Key)}: </Bold> {SecurityElement.Escape(keyValue.Value.Replace("<", "").Replace(">", ""))} <LineBreak/>");
                    }
                }

                stringBuilder.AppendLine("<LineBreak/>");
            }

            stringBuilder.AppendLine("</TextBlock>");

            return stringBuilder;
        }

        /// <summary>
        /// Static and lazy, so the type list is built on first use and shared by every window;
        /// ToArray fixes the snapshot, so types loaded after first access are not offered. Lazy's
        /// default mode runs the factory once even under concurrent access.
        /// </summary>
        private static readonly Lazy<IEnumerable<Type>> _allTypesLazy = new(() =>
        {
            return AppDomain.CurrentDomain.EnumerateAllTypes().ToArray();
        });

        /// <summary>
        /// Acts only when the placeholder item replaces an earlier selection; RemovedItems must be
        /// non-empty so there is a previous item to restore on cancel. Choosing the placeholder
        /// when nothing was selected before is ignored.
        /// </summary>
        private void NotDetectedTypeComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;

            if (e.AddedItems.Count > 0 && e.RemovedItems.Count > 0 && e.AddedItems[0] == Placeholders.NewItem)
            {
                TypeBrowserViewModel vm = new TypeBrowserViewModel(_allTypesLazy.Value);
                TypeBrowserWindow dlg = new TypeBrowserWindow()
                {
                    ViewModel = vm,
                    Owner = this
                };

                if (dlg.ShowDialog() == true)
                {
                    // An existing registration is reused, so picking the same type twice does not
                    // add a duplicate user type.
                    var existed = TypesManager.FindType(vm.CreatedType);
                    if (existed is null)
                    {
                        existed = TypesManager.AddUserType(vm.CreatedType);
                    }

                    comboBox.SelectedItem = existed;
                }
                else
                {
                    // On cancel the previous selection is restored, so the placeholder never
                    // remains selected.
                    comboBox.SelectedItem = e.RemovedItems[0];
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs synchronously: the message box blocks until closed, then an already completed
        /// observable is returned.
        /// </summary>
        private IObservable<Unit> HandleNotifyAboutLanguageChangeInteraction(IInteractionContext<Unit, Unit> context)
        {
            MessageBox.Show(this, Properties.Resources.MessageBox_LanguageChanged, Title, MessageBoxButton.OK, MessageBoxImage.Information);

            context.SetOutput(Unit.Default);

            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// DragMove throws unless the left button is pressed, so only left-button presses on the
        /// grid start a window drag.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
