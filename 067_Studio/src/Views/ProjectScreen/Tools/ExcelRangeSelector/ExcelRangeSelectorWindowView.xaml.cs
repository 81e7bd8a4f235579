/*
 * Runs an Excel range picker window by binding its view model's file path, range, sheet name and
 * single-cell flag into an embedded selector control while the window is active. Range and sheet
 * picks made in the control are passed back to the view model as commands, and the three buttons
 * run its open, close and OK commands. The view model asks the view, through two interactions, to
 * show a file dialog and to close the window. On close, the view stores the last file path in
 * application settings and copies the control's sheet back to the view model.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VALVINOR.Extensions;
using Microsoft.Win32;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.Settings;
using Studio.ViewModels.ProjectScreen.Tools.ExcelRangeSelector;

namespace Studio.Views.ProjectScreen.Tools.ExcelRangeSelector;

public partial class ExcelRangeSelectorWindowView : ReactiveWindow<ExcelRangeSelectorWindowViewModel>
{
    /// <summary>
    /// Resolved once from the Splat locator and used only by the close handler to remember the last
    /// opened file.
    /// </summary>
    private readonly IApplicationSettings _applicationSettings;

    public ExcelRangeSelectorWindowView()
    {
        _applicationSettings = Splat.Locator.Current.GetRequiredService<IApplicationSettings>();
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // This binding is two-way, so a path typed into the text box reaches the view model
            // and, through the next bindings, the control's PathToExcelFile.
            this.Bind(ViewModel,
                    vm => vm.FilePath,
                    v => v.FilePath.Text)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                    vm => vm.Range,
                    v => v.RangeTextBlock.Text)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                    vm => vm.FilePath,
                    v => v.ExcelRangeSelectorControl.PathToExcelFile)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                    vm => vm.Range,
                    v => v.ExcelRangeSelectorControl.SelectionRange)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                    vm => vm.SheetName,
                    v => v.ExcelRangeSelectorControl.SelectedSheet)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                    vm => vm.IsSingleCell,
                    v => v.ExcelRangeSelectorControl.IsSingleCell)
                .DisposeWith(d);

            // Turns the control's OnRangeSelected event into a stream of the selected range
            // strings and runs RangeSelectedCommand with each one.
            Observable.FromEventPattern<EventHandler<string>, string>(
                    h => ExcelRangeSelectorControl.OnRangeSelected += h,
                    h => ExcelRangeSelectorControl.OnRangeSelected -= h)
                .Select(eventPattern => eventPattern.EventArgs)
                .InvokeCommand(
                    this,
                    x => x.ViewModel!.RangeSelectedCommand);

            // Passes each sheet name from the control's OnSheetSelected event to
            // SheetSelectedCommand in the same way.
            Observable.FromEventPattern<EventHandler<string>, string>(
                    h => ExcelRangeSelectorControl.OnSheetSelected += h,
                    h => ExcelRangeSelectorControl.OnSheetSelected -= h)
                .Select(eventPattern => eventPattern.EventArgs)
                .InvokeCommand(
                    this,
                    x => x.ViewModel!.SheetSelectedCommand);

            this.BindCommand(ViewModel,
                    vm => vm.OpenFileCommand,
                    v => v.OpenFileButton)
                .DisposeWith(d);

            this.BindCommand(ViewModel,
                    vm => vm.CloseCommand,
                    v => v.CloseButton)
                .DisposeWith(d);

            this.BindCommand(ViewModel,
                    vm => vm.OkCommand,
                    v => v.OkButton)
                .DisposeWith(d);

            this.BindInteraction(ViewModel,
                    vm => vm.OpenFileInteraction,
                    OpenFileHandler)
                .DisposeWith(d);

            this.BindInteraction(ViewModel,
                    vm => vm.CloseInteraction,
                    CloseHandler)
                .DisposeWith(d);
        });
    }

    private Task CloseHandler(IInteractionContext<Unit, Unit> context)
    {
        // The path is saved only when it is non-empty, so closing without a file keeps the
        // previously remembered path.
        if (!string.IsNullOrEmpty(ViewModel?.FilePath))
        {
            _applicationSettings.LastOpenedExcelFilePath = ViewModel.FilePath;
            _applicationSettings.Save();
        }

        // Takes the sheet currently shown by the control so that the view model holds it after the
        // window closes.
        ViewModel!.SheetName = ExcelRangeSelectorControl.SelectedSheet;

        Close();
        context.SetOutput(Unit.Default);
        return Task.CompletedTask;
    }

    private Task OpenFileHandler(IInteractionContext<Unit, string> context)
    {
        var dlg = new OpenFileDialog();
        dlg.Filter = UIElements.ExcelRangeSelector_Excel_Files;
        dlg.Title = UIElements.ExcelRangeSelector_Select_File;

        dlg.Multiselect = false;
        var showDialog = dlg.ShowDialog();
        // ShowDialog returns a nullable bool, and both null and false count as a cancel, so the
        // view model receives an empty string.
        if (showDialog.HasValue && showDialog.Value)
        {
            context.SetOutput(dlg.FileName);
        }
        else
        {
            context.SetOutput(string.Empty);
        }

        return Task.CompletedTask;
    }
}
