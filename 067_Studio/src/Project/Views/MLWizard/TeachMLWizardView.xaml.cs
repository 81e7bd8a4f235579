/*
 * Editor view for the training wizard. On activation it binds the view model as DataContext and
 * hooks up the window title, Esc key and closing interactions. It also watches the input model's
 * training file. When that file exists, it records it as already loaded and jumps to the second
 * page. Entering the second page reloads the columns only when the chosen file or delimiter
 * differs from what was last loaded. Finish is handed to the view model's accept command.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Activities.CSV;
using ReactiveUI;
using Studio.Helpers;
using Studio.ViewModels.Editors;
using Studio.ViewModels.MLWizard;
using Studio.Views.Editors;
using UI.Windows;
using LocalizationUI = Studio.LocalizationUI;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Core;

namespace Studio.Project.Views.MLWizard;

/// <summary>
/// Interaction logic for TeachMLWizardView.xaml
/// </summary>
public partial class TeachMLWizardView : ReactiveUserControl<TeachMLWizardViewModel>, IEditorView
{
    /// <summary>
    /// The file and delimiter whose columns were last loaded. The path is null until the first load
    /// or preset.
    /// </summary>
    private string? _currentTrainingFilePath;
    private TypeDelimiter _currentDelimiter;

    public TeachMLWizardView()
    {
        this.InitializeComponent();

        this.WhenActivated(
            d =>
            {
                this.WhenAnyValue(x => x.ViewModel).BindTo(this, x => x.DataContext).DisposeWith(d);
                // File.Exists is false for null or missing paths, so only an existing training
                // file triggers the jump.
                this.WhenAnyValue(v => v.ViewModel.InputModel.TrainingDataFilePath)
                    .Where(File.Exists)
                    .Subscribe(
                        filePath =>
                        {
                            // Setting these before switching pages means Page2_Enter skips LoadCsv
                            // when the CSV selection names the same file and delimiter.
                            this._currentTrainingFilePath = filePath;
                            this._currentDelimiter = CsvHelper.ConvertDelimiter(this.ViewModel!.InputModel.CsvDelimeter);
                            this.MLTeachWizard.CurrentPage = this.Page2;
                        }).DisposeWith(d);
                this.BindWindowTitleToEditorName(this.ViewModel).DisposeWith(d);
                this.BindCloseWindowOnEscKey(this.ViewModel).DisposeWith(d);
                this.BindClosingEditorWindowLogic(this.ViewModel).DisposeWith(d);
                this.BindForceCloseEditorWindowInteraction(this.ViewModel).DisposeWith(d);
                this.BindClosingEditorDialogInteraction(this.ViewModel).DisposeWith(d);
            });
    }

    public bool ForceClose { get; set; }

    private void Page2_Enter(object sender, RoutedEventArgs e)
    {
        var filePath = this.ViewModel!.CsvSelection.FilePath;
        var delimiter = this.ViewModel!.CsvSelection.Delimiter;
        // With no file chosen, the page is entered without loading anything.
        if (filePath != null)
        {
            if (this._currentTrainingFilePath != filePath || this._currentDelimiter != delimiter)
            {
                try
                {
                    this.ViewModel!.ColumnSelection.LoadCsv(filePath, CsvHelper.ConvertDelimiter(delimiter));
                    // The cache is updated only after a successful load, so a failed file is tried
                    // again on the next entry.
                    this._currentTrainingFilePath = filePath;
                    this._currentDelimiter = delimiter;
                }
                catch (Exception ex)
                {
                    var window = Window.GetWindow(this);
                    MessageBoxes.Show(window, string.Join(Environment.NewLine, LocalizationUI.Messages.MessageBox_MLWizard_CouldNotReadCsv, ex.GetType(), ex.Message), window!.Title, MessageBoxButton.OK);
                    // After a read error, the wizard goes back to file selection.
                    this.MLTeachWizard.CurrentPage = this.Page1;
                }
            }
        }
    }

    private void MLTeachWizard_Finish(object sender, CancelRoutedEventArgs e)
    {
        // Canceling stops the wizard's own finish handling. Subscribing is needed because the
        // observable returned by ReactiveUI's Execute does nothing until it is subscribed.
        e.Cancel = true;
        this.ViewModel!.AcceptChangesCommand.Execute().Subscribe();
    }

    /// <summary>
    /// Passes the view model into its closing interaction and returns the handler's yes or no
    /// answer.
    /// </summary>
    private async Task<bool> ClosingEditorHandlerAsync(CancellationToken cancellationToken = default) =>
        await this.ViewModel!.ClosingEditorInteraction.Handle(this.ViewModel).GetAwaiter();
}
