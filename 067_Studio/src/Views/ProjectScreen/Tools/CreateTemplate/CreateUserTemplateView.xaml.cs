/*
 * A WPF window for creating a user template, wired to its view model through ReactiveUI. The
 * constructor defers all wiring to SetupBindings, which runs when the window is activated.
 * SetupBindings binds the controls to the view model. It also computes three checks in the view
 * and writes them back into the view model: whether the name is valid, which listed files are
 * missing, and whether the script file was added among the other files. The window answers two
 * view-model interactions, a file-open dialog and an overwrite confirmation. A true result from
 * ApplyCommand sets DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VALVINOR.Enums;
using VALVINOR.Master.Templates;
using CodeContractor.FeatureManagement;
using Microsoft.Win32;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen.Tools.CreateUserTemplate;
using UI;
using UI.Windows;

namespace Studio.Views.ProjectScreen.Tools.CreateTemplate;

[Feature(Features.UserTemplates, false)]
public partial class CreateUserTemplateView : ReactiveWindow<CreateUserTemplateViewModel>
{
      /// <summary>
      /// Background for the version box while the view model reports an incorrect version; it is
      /// paired with a DarkRed border.
      /// </summary>
      private readonly Brush _brushToIncorrectUid = new SolidColorBrush(Color.FromRgb(255, 238, 238));

      public CreateUserTemplateView()
      {
            InitializeComponent();

            // Bindings added to the CompositeDisposable passed to SetupBindings are disposed when
            // the window deactivates.
            this.WhenActivated(SetupBindings);
      }


      /// <summary>
      /// The yes/no box blocks until the user answers, so the output is already set when the
      /// single-value observable is returned. Only Yes counts as confirming the overwrite.
      /// </summary>
      private IObservable<Unit> HandleConfirmOverwriteInteraction(IInteractionContext<Unit, bool> context)
            {
            var result = MessageBoxes.Show(this.GetWindow(), Messages.MessageBox_NewTemplateWindow_CreateTempate_TemplateExists, string.Empty, MessageBoxButton.YesNo);
            context.SetOutput(result == MessageBoxResult.Yes);
            return Observable.Return(Unit.Default);
      }

      /// <summary>
      /// Runs on the main-thread scheduler because the dialog is a UI element. The output is null
      /// on cancel, so the view model must accept null as well as the chosen paths.
      /// </summary>
      public IObservable<Unit> ShowOpenFileDialogHandler(IInteractionContext<Unit, IEnumerable<string>> interaction)
      {
            return Observable.Start(() =>
            {
                  var dialog = new OpenFileDialog
                  {
                        Multiselect = true,
                        CheckFileExists = true,
                        InitialDirectory = ViewModel.StartExplorerPath
                  };
                  if (dialog.ShowDialog(this.GetWindow()) == true)
                        interaction.SetOutput(dialog.FileNames);
                  else
                        interaction.SetOutput(null);
            }, RxApp.MainThreadScheduler);
      }

      private void SetupBindings(System.Reactive.Disposables.CompositeDisposable d)
      {
            // The script checkbox is offered only when a project is open.
            this
                    .OneWayBind(ViewModel, vm => vm.HaveProject, v => v.isScriptCheckBox.Visibility,
                          have => have
                                ? Visibility.Visible
                                : Visibility.Collapsed)
                    .DisposeWith(d);
            // Choosing extra files makes sense only for script templates, so the chooser and its
            // label are hidden otherwise.
            this.OneWayBind(ViewModel, vm => vm.IsScriptTemplate, v => v.otherFilesChoose.Visibility,
                          script => script 
                                ? Visibility.Visible
                                : Visibility.Collapsed)
                    .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsScriptTemplate, v => v.fileLabel.Visibility,
                          script => script 
                                ? Visibility.Visible
                                : Visibility.Collapsed)
                    .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.TextErrorInvalidChartsPath, v => v.nameTextBlockError.Text)
                  .DisposeWith(d);

            // The error text is shown when the name is invalid and collapsed when it is valid.
            this.OneWayBind(ViewModel, vm => vm.IsNameCorrect, v => v.nameTextBlockError.Visibility,
                          nameCorrect => nameCorrect
                                ? Visibility.Collapsed
                                : Visibility.Visible)
                    .DisposeWith(d);

            // Name validity is computed here, after 300 ms without typing. For example, "a/b"
            // checked against a set containing '/' gives IndexOfAny = 1, so IsNameCorrect becomes
            // false. Empty names are filtered out, so clearing the box keeps the previous value.
            this.WhenAnyValue(v => v.ViewModel.Name)
                  .Throttle(TimeSpan.FromMilliseconds(300), RxApp.MainThreadScheduler)
                  .Where(x => !string.IsNullOrEmpty(x))
                  .WithLatestFrom(this.WhenAnyValue(v => v.ViewModel.InvalidChartsPath),
                        (name, invalidChars) => name.IndexOfAny(invalidChars) == -1)
                  .BindTo(this, v => v.ViewModel.IsNameCorrect)
                  .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.IsScriptTemplate, v => v.isScriptCheckBox.IsChecked)
                  .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.Description, v => v.descriptionTextBox.Text).DisposeWith(d);

            // When either template list loaded from the master changes, the name box's suggestion
            // list is refreshed, using the list that matches the current template kind.
            Observable.Merge(this.WhenAnyValue(v => v.ViewModel.UserScriptTemplateFromMaster),
                                    this.WhenAnyValue(v => v.ViewModel.UserProjectTemplateFromMaster))
                        .Subscribe(_ =>
                        {
                              if (ViewModel is not null)
                                    nameTextBox.ItemsSource = ViewModel.IsScriptTemplate
                                                                  ? ViewModel.UserScriptTemplateFromMaster
                                                                  : ViewModel.UserProjectTemplateFromMaster;
                        });

            // Toggling the checkbox swaps the suggestions as well. An indeterminate (null) state
            // is treated as a project template.
            this.WhenAnyValue(v => v.isScriptCheckBox.IsChecked)
                  .Subscribe(x => nameTextBox.ItemsSource = x != null && x.Value ? ViewModel.UserScriptTemplateFromMaster : ViewModel.UserProjectTemplateFromMaster)
                  .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.Name, v => v.nameTextBox.Text).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.SelectedTemplate, v => v.nameTextBox.SelectedItem).DisposeWith(d);

            this.Bind(ViewModel, vm => vm.Version, v => v.versionTextBox.Text).DisposeWith(d);

            // Paths are shown one per line, separated by a comma and a newline. For example,
            // ["a.txt", "b.txt"] is shown as "a.txt," followed by a newline and "b.txt". Edited
            // text is split on that same separator and trimmed, so text without it becomes a
            // single path.
            this.Bind(ViewModel, vm => vm.OtherFilePaths, v => v.otherFileTemplate.Text,
                        collectionString => collectionString != null
                              ? string.Join("," + Environment.NewLine, collectionString)
                              : string.Empty,
                        filePathsAsstring => filePathsAsstring.Split("," + Environment.NewLine,
                              StringSplitOptions.TrimEntries)).DisposeWith(d);

            // The combo box holds display strings, which are converted back to the enum through
            // EnumHelper.
            this.Bind(ViewModel, vm => vm.PlaceToSave, v => v.savePlaceComboBox.SelectedItem,
                  (SavePlaceUserTemplate e) => e.GetDisplayValue(),
                  (object o) => EnumHelper.ConvertFromDisplayValue<SavePlaceUserTemplate>((string)o)).DisposeWith(d);

            this.Bind(ViewModel, vm => vm.IsActual, v => v.isActual.IsChecked).DisposeWith(d);

            // Collects the non-empty listed paths that are not existing files. Replay(1).RefCount
            // shares the latest result among the three subscribers below. The result is a lazy
            // sequence, so each subscriber enumerates it and checks the disk again.
            var pathNotFileCollection = this.WhenAnyValue(v => v.ViewModel.OtherFilePaths).Select(paths =>
            {
                if (paths == null) return null;
                return paths.Where(path => !string.IsNullOrEmpty(path) && !System.IO.File.Exists(path));
            }).Replay(1).RefCount();

            // The files error is visible only when at least one listed path is missing.
            pathNotFileCollection.Select(paths =>
                              paths != null && paths.Any() ? Visibility.Visible : Visibility.Collapsed)
                  .BindTo(this, v => v.fileTextBlockError.Visibility)
                  .DisposeWith(d);


            // The missing paths are joined with ", " into the message. An empty set still formats
            // a message, but the visibility binding keeps it hidden.
            pathNotFileCollection.Select(paths => paths != null
                              ? string.Format(Messages.UserTemplate_Error_FilesNotFound, string.Join(", ", paths))
                              : string.Empty)
                  .BindTo(this, v => v.fileTextBlockError.Text)
                  .DisposeWith(d);

            // The view model is told whether any listed file is missing.
            pathNotFileCollection.Select(paths => paths != null && paths.Any())
                  .BindTo(this, v => v.ViewModel.IsFilesHaveErrors)
                  .DisposeWith(d);

            // Gives null when there are no paths; otherwise it tells whether any path equals
            // ScriptFilePath by exact string comparison. It is re-evaluated only when
            // OtherFilePaths changes, not when ScriptFilePath changes.
            var scriptFileInPathsSourceComparer = this
                    .WhenAnyValue(v => v.ViewModel.OtherFilePaths)
                    .Select(paths =>
                    {
                          if (paths == null) return (bool?)null;
                          return paths.Any(path => path == ViewModel.ScriptFilePath);
                    }).Replay(1).RefCount();

            scriptFileInPathsSourceComparer
                  .Select(x => x.HasValue && x.Value ? Visibility.Visible : Visibility.Collapsed)
                  .BindTo(this, v => v.addScriptTextBlockError.Visibility)
                  .DisposeWith(d);
            // The nullable result is forwarded unchanged, so "no paths" reaches the view model as
            // null rather than false.
            scriptFileInPathsSourceComparer.Select(x => x)
                  .BindTo(this, v => v.ViewModel.IsAddScriptFile)
                  .DisposeWith(d);

            this.WhenAnyValue(x => x.ViewModel.SavePlaceSource)
                  .Subscribe(x => savePlaceComboBox.ItemsSource = x)
                  .DisposeWith(d);



            // The original brushes are captured before any validation runs so that a correct
            // version restores them.
            var defaultVersionBorderBrush = versionTextBox.BorderBrush;
            var defaultVersionBackground = versionTextBox.Background;
            this.WhenAnyValue(v => v.ViewModel.IsVersionCorrect)
                  .Subscribe(isCorrect =>
                  {
                        if (isCorrect)
                        {
                              versionTextBox.BorderBrush = defaultVersionBorderBrush;
                              versionTextBox.Background = defaultVersionBackground;
                              return;
                        }

                        versionTextBox.BorderBrush = Brushes.DarkRed;
                        versionTextBox.Background = _brushToIncorrectUid;
                  }).DisposeWith(d);


            this.BindCommand(ViewModel, vm => vm.ApplyCommand, v => v.applyButton).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.SelectFilePathCommand, v => v.selectFileButton).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.LoadTemplatesFromMaster, v => v.loadTemplates).DisposeWith(d);

            // Only a true result from ApplyCommand sets DialogResult to true; a false result
            // leaves the window open.
            this.WhenAnyObservable(v => v.ViewModel.ApplyCommand)
                  .Where(x => x)
                  .Select(_ => true)
                  .BindTo(this, v => v.DialogResult).DisposeWith(d);

            // Escape closes the window without setting DialogResult.
            this.Events().KeyDown.Where(args => args.Key == Key.Escape).Subscribe(_ => Close()).DisposeWith(d);


            // The view model's request for files is answered by the open-file dialog above.
            this.BindInteraction(ViewModel, vm => vm.ShowDialogGetFilesInteraction, ShowOpenFileDialogHandler).DisposeWith(d);

            // The view model's overwrite question is answered by the yes/no message box above.
            this.BindInteraction(ViewModel, vm => vm.ConfirmOverwriteInteraction, HandleConfirmOverwriteInteraction).DisposeWith(d);


      }
}
