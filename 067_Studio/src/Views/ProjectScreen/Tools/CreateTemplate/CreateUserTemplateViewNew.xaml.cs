/*
 * Connects a WPF dialog to its view model through ReactiveUI bindings. The dialog saves the
 * current script or project as a user template. Every binding is made inside WhenActivated, so
 * they all end together. The view model holds the state, and the view writes derived checks back
 * into it: name validity, missing files and whether the script file is listed. It also shows the
 * matching error text and styles. Choosing Registry as the save place shows the version and
 * IsActual controls, and disables the inputs when the view model reports no connection. A true
 * result from Apply closes the dialog, and two interactions let the view model ask for files and
 * for overwrite confirmation.
 */
using VALVINOR.Enums;
using VALVINOR.Master.Templates;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using UI;
using UI.Windows;
using Microsoft.Win32;
using Studio.ViewModels.ProjectScreen.Tools.CreateUserTemplate;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using Studio.LocalizationUI;

namespace Studio.Views.ProjectScreen.Tools.CreateTemplate;

[Feature(Features.legacy_create_user_template, true)]
public partial class CreateUserTemplateViewNew : ReactiveWindow<CreateUserTemplateViewModelNew>
{
    /// <summary>
    /// Light background put on the version box while the view model reports the version as
    /// incorrect; the border turns dark red at the same time.
    /// </summary>
    private readonly Brush _brushToIncorrectUid = new SolidColorBrush(Color.FromRgb(255, 238, 238));

    public CreateUserTemplateViewNew()
    {
        InitializeComponent();
        // Each subscription below that is passed to DisposeWith(d) is disposed when the window
        // deactivates and made again on the next activation.
        this.WhenActivated(d =>
        {
            // The extra files selector is shown only for script templates; project templates
            // collapse it.
            this.OneWayBind(
                    ViewModel,
                    vm => vm.SelectedTemplateType,
                    v => v.otherFilesChoose.Visibility,
                    script => script == TemplateType.Script ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(d);

            // Version input applies only to the Registry save place, so it is collapsed for every
            // other place; the IsActual check box below follows the same rule.
            this.OneWayBind(
                    ViewModel,
                    vm => vm.PlaceToSave,
                    v => v.versionGrid.Visibility,
                    placeToSave => placeToSave == SavePlaceUserTemplateNew.Registry ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(d);

            this.OneWayBind(
                    ViewModel,
                    vm => vm.PlaceToSave,
                    v => v.isActual.Visibility,
                    placeToSave => placeToSave == SavePlaceUserTemplateNew.Registry ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(d);

            // Gives true unless the save place is Registry and the static IsConnected flag is
            // false; for example, Registry with no connection gives false and disables the seven
            // controls below, both buttons included. IsConnected is read only when PlaceToSave
            // changes. Replay().RefCount() shares one upstream subscription across all seven
            // bindings.
            var isEnabledSource = this.WhenAnyValue(v => v.ViewModel.PlaceToSave)
                .Select(z => z != SavePlaceUserTemplateNew.Registry || CreateUserTemplateViewModelNew.IsConnected)
                .Replay().RefCount();

            isEnabledSource.BindTo(this, v => v.nameTextBox.IsEnabled).DisposeWith(d);
            isEnabledSource.BindTo(this, v => v.descriptionTextBox.IsEnabled).DisposeWith(d);
            isEnabledSource.BindTo(this, v => v.versionTextBox.IsEnabled).DisposeWith(d);
            isEnabledSource.BindTo(this, v => v.otherFileTemplate.IsEnabled).DisposeWith(d);
            isEnabledSource.BindTo(this, v => v.isActual.IsEnabled).DisposeWith(d);
            isEnabledSource.BindTo(this, v => v.applyButton.IsEnabled).DisposeWith(d);
            isEnabledSource.BindTo(this, v => v.selectFileButton.IsEnabled).DisposeWith(d);

            this.OneWayBind(
                    ViewModel,
                    vm => vm.TextErrorInvalidChartsPath,
                    v => v.nameTextBlockError.Text)
                .DisposeWith(d);

            // The error text shows whenever IsNameCorrect is false.
            this.OneWayBind(
                    ViewModel,
                    vm => vm.IsNameCorrect,
                    v => v.nameTextBlockError.Visibility,
                    nameCorrect => nameCorrect
                        ? Visibility.Collapsed
                        : Visibility.Visible)
                .DisposeWith(d);

            // Checks the name 300 ms after the last change, on the UI thread, and writes the
            // result into the view model. A name is correct when it has none of the
            // InvalidChartsPath characters; for example, "a/b" fails if '/' is in that set. Empty
            // names are filtered out, so clearing the box keeps the previous IsNameCorrect value.
            // WithLatestFrom can pair values because WhenAnyValue emits the current
            // InvalidChartsPath on subscription.
            this.WhenAnyValue(v => v.ViewModel.Name)
                .Throttle(TimeSpan.FromMilliseconds(300), RxApp.MainThreadScheduler)
                .Where(x => !string.IsNullOrEmpty(x))
                .WithLatestFrom(
                    this.WhenAnyValue(v => v.ViewModel.InvalidChartsPath),
                    (name, invalidChars) => name.IndexOfAny(invalidChars) == -1)
                .BindTo(this, v => v.ViewModel.IsNameCorrect)
                .DisposeWith(d);

            this.Bind(
                    ViewModel,
                    vm => vm.Description,
                    v => v.descriptionTextBox.Text)
                .DisposeWith(d);

            // When either template list from master becomes non-null, the name box suggestions are
            // reset to the list that matches the current template type. A list that loads after
            // the type was chosen still appears.
            this.WhenAnyValue(v => v.ViewModel.UserScriptTemplateFromMaster)
                .WhereNotNull()
                .Merge(this.WhenAnyValue(v => v.ViewModel.UserProjectTemplateFromMaster)
                    .WhereNotNull())
                .Subscribe(_ =>
                {
                    if (ViewModel != null)
                    {
                        nameTextBox.ItemsSource = ViewModel.SelectedTemplateType == TemplateType.Script
                            ? ViewModel.UserScriptTemplateFromMaster
                            : ViewModel.UserProjectTemplateFromMaster;
                    }
                });

            // Changing the template type swaps the suggestion list at once; with the subscription
            // above, this keeps ItemsSource matched to both the type and lists that load later.
            this.WhenAnyValue(v => v.ViewModel.SelectedTemplateType)
                .Subscribe(x =>
                {
                    nameTextBox.ItemsSource = x == TemplateType.Script
                        ? ViewModel.UserScriptTemplateFromMaster
                        : ViewModel.UserProjectTemplateFromMaster;
                })
                .DisposeWith(d);

            // Typing or picking a suggestion updates Name, which starts the throttled check above.
            this.Bind(
                    ViewModel,
                    vm => vm.Name,
                    v => v.nameTextBox.Text)
                .DisposeWith(d);

            this.Bind(
                    ViewModel,
                    vm => vm.SelectedTemplate,
                    v => v.nameTextBox.SelectedItem)
                .DisposeWith(d);

            this.Bind(
                    ViewModel,
                    vm => vm.Version,
                    v => v.versionTextBox.Text)
                .DisposeWith(d);

            // Paths are shown separated by a comma and a newline, and read back by splitting on
            // that same separator with trimming; for example, [a, b] shows as "a," then "b" on the
            // next line, and reads back as two entries.
            this.Bind(
                    ViewModel,
                    vm => vm.OtherFilePaths,
                    v => v.otherFileTemplate.Text,
                    collectionString => collectionString != null
                        ? string.Join("," + Environment.NewLine, collectionString)
                        : string.Empty,
                    filePathsAsstring => filePathsAsstring.Split("," + Environment.NewLine,
                        StringSplitOptions.TrimEntries))
                .DisposeWith(d);

            // The combo box holds display strings, so the enum becomes its display value going in
            // and is parsed back from that value coming out. Its items come from SavePlaceSource,
            // bound below.
            this.Bind(
                    ViewModel,
                    vm => vm.PlaceToSave,
                    v => v.savePlaceComboBox.SelectedItem,
                    e => e.GetDisplayValue(),
                    o => EnumHelper.ConvertFromDisplayValue<SavePlaceUserTemplateNew>((string)o))
                .DisposeWith(d);

            this.Bind(
                    ViewModel,
                    vm => vm.IsActual,
                    v => v.isActual.IsChecked)
                .DisposeWith(d);

            // Gives the listed paths that are non-empty and do not exist on disk, or null when
            // there is no list. The Where filter is lazy, so each consumer below runs File.Exists
            // again when it enumerates the shared sequence.
            var filterSource = this.WhenAnyValue(v => v.ViewModel.OtherFilePaths)
                .Select(paths =>
                {
                    if (paths == null)
                        return null;

                    return paths.Where(path => !string.IsNullOrEmpty(path) && !File.Exists(path));
                })
                .Replay(1).RefCount();

            filterSource
                .Select(paths => paths != null && paths.Any() ? Visibility.Visible : Visibility.Collapsed)
                .BindTo(this, v => v.fileTextBlockError.Visibility)
                .DisposeWith(d);

            // With no missing files, the message is still formatted with an empty list; only the
            // visibility binding above hides it.
            filterSource
                .Select(paths =>
                    string.Format(Messages.UserTemplate_Error_FilesNotFound, string.Join(", ", paths ?? Enumerable.Empty<string>())))
                .BindTo(this, v => v.fileTextBlockError.Text)
                .DisposeWith(d);

            // Sends the missing-file state back into IsFilesHaveErrors.
            filterSource
                .Select(paths => paths != null && paths.Any())
                .BindTo(this, v => v.ViewModel.IsFilesHaveErrors)
                .DisposeWith(d);

            // Null when there is no list; otherwise, whether any extra path equals ScriptFilePath
            // under ordinal string equality, so the same path with different casing does not
            // match.
            var filePathsContainsScriptFileSource = this.WhenAnyValue(v => v.ViewModel.OtherFilePaths)
                .Select(paths => paths?.Any(path => path == ViewModel.ScriptFilePath))
                .Replay(1).RefCount();

            // "is true" treats null as false, so the warning stays hidden when there is no list.
            filePathsContainsScriptFileSource
                .Select(x => x is true ? Visibility.Visible : Visibility.Collapsed)
                .BindTo(this, v => v.addScriptTextBlockError.Visibility)
                .DisposeWith(d);

            // The nullable result is passed to IsAddScriptFile unchanged.
            filePathsContainsScriptFileSource
                .Select(x => x)
                .BindTo(this, v => v.ViewModel.IsAddScriptFile)
                .DisposeWith(d);

            this.OneWayBind(
                    ViewModel,
                    vm => vm.SavePlaceSource,
                    v => v.savePlaceComboBox.ItemsSource)
                .DisposeWith(d);

            this.WhenAnyValue(x => x.ViewModel.TemplateTypes)
                .Subscribe(x => typeTemplate.ItemsSource = x)
                .DisposeWith(d);

            // Taken once per activation, before any validation styling, so a correct version
            // brings back the box's own look.
            var defaultVersionBorderBrush = versionTextBox.BorderBrush;
            var defaultVersionBackground = versionTextBox.Background;

            this.WhenAnyValue(v => v.ViewModel.IsVersionCorrect)
                .Subscribe(isCorrect =>
                {
                    if (isCorrect)
                    {
                        versionTextBox.BorderBrush = defaultVersionBorderBrush;
                        versionTextBox.Background = defaultVersionBackground;
                    }
                    else
                    {
                        versionTextBox.BorderBrush = Brushes.DarkRed;
                        versionTextBox.Background = _brushToIncorrectUid;
                    }
                })
                .DisposeWith(d);

            this.BindCommand(
                    ViewModel,
                    vm => vm.ApplyCommand,
                    v => v.applyButton)
                .DisposeWith(d);

            this.BindCommand(
                    ViewModel,
                    vm => vm.SelectFilePathCommand,
                    v => v.selectFileButton)
                .DisposeWith(d);

            // Watches ApplyCommand results; only true sets DialogResult, and in WPF that closes a
            // window shown with ShowDialog. A false result leaves the dialog open.
            this.WhenAnyObservable(v => v.ViewModel.ApplyCommand)
                .Where(x => x)
                .Select(_ => true)
                .BindTo(this, v => v.DialogResult)
                .DisposeWith(d);

            // Escape closes the window without setting DialogResult.
            this.Events()
                .KeyDown
                .Where(args => args.Key == Key.Escape)
                .Subscribe(_ => Close())
                .DisposeWith(d);

            // The view model's file request is answered by the open-file dialog handler below.
            this.BindInteraction(
                    ViewModel,
                    vm => vm.ShowDialogGetFilesInteraction,
                    ShowOpenFileDialogHandler)
                .DisposeWith(d);

            this.BindInteraction(
                    ViewModel,
                    vm => vm.ConfirmOverwriteInteraction,
                    HandleConfirmOverwriteInteraction)
                .DisposeWith(d);

            // Same display-string conversion as the save place combo box.
            this.Bind(
                    ViewModel,
                    vm => vm.SelectedTemplateType,
                    v => v.typeTemplate.SelectedItem,
                    e => e.GetDisplayValue(),
                    o => EnumHelper.ConvertFromDisplayValue<TemplateType>((string)o))
                .DisposeWith(d);
        });
    }

    /// <summary>
    /// Answers the view model's overwrite question with a Yes/No message box owned by this window;
    /// Yes gives true and any other result gives false. It returns a single completed value, so the
    /// interaction ends right after the output is set.
    /// </summary>
    private IObservable<Unit> HandleConfirmOverwriteInteraction(IInteractionContext<Unit, bool> context)
    {
        var result = MessageBoxes.Show(this.GetWindow(),
            Messages.MessageBox_NewTemplateWindow_CreateTempate_TemplateExists, string.Empty,
            MessageBoxButton.YesNo);

        context.SetOutput(result == MessageBoxResult.Yes);

        return Observable.Return(Unit.Default);
    }

    // ReSharper disable once UnusedParameter.Global
    public IObservable<Unit> ShowOpenFileDialogHandler(IInteractionContext<Unit, IEnumerable<string>> interaction)
    {
        // Runs the dialog on the main thread scheduler and completes when it closes. Several
        // existing files can be picked, starting in StartExplorerPath, and their full paths become
        // the output.
        return Observable.Start(() =>
        {
            var openFileDialog = new OpenFileDialog
            {
                Multiselect = true, CheckFileExists = true, InitialDirectory = ViewModel.StartExplorerPath
            };
            if (openFileDialog.ShowDialog(this.GetWindow()) == true)
            {
                interaction.SetOutput(openFileDialog.FileNames);
            }
            else
            {
                // On cancel, the view model gets null in place of a path list.
                interaction.SetOutput(null!);
            }
        }, RxApp.MainThreadScheduler);
    }
}
