using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Agent.Settings;
using VALVINOR.Diagnostic;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Agent.UI.ViewModels;
/// <summary>
/// Edits are held on this view model and copied into the model only by ApplyChanges, so closing the
/// window any other way leaves the settings unchanged.
/// </summary>
public class SettingsViewModel : ReactiveObject
{
    private readonly UserSettings _model;
    public Interaction<Unit, Unit> CloseWindow { get; set; } = new Interaction<Unit, Unit>();
    public Interaction<string, string> ShowSaveFileDialogInteraction { get; } = new Interaction<string, string>();

    public SettingsViewModel(UserSettings model)
    {
        _model = model;
        StopRobotOnRDPException = _model.StopRobotOnRDPException;
        LegacySessionAuth = _model.LegacySessionAuth;
        ShowWindowByStart = _model.ShowWindow;
            
        ApplyChanges = ReactiveCommand.CreateFromTask(ApplyChangeImpl);
        CancelChanges = ReactiveCommand.CreateFromTask(async () => await CloseWindow.Handle(Unit.Default));
        UnloadLogsCommand = ReactiveCommand.CreateFromTask(UnloadLogsAsync);
    }

    [Reactive]
    public bool StopRobotOnRDPException { get; set; }

    [Reactive]
    public bool LegacySessionAuth { get; set; }

    [Reactive]
    public bool ShowWindowByStart { get; set; }

	public ReactiveCommand<Unit, Unit> ApplyChanges { get; set; }

    /// <summary>
    /// Only these three options are copied into the model; nothing is saved to disk here.
    /// </summary>
    private async Task ApplyChangeImpl()
    {
        _model.StopRobotOnRDPException = StopRobotOnRDPException;
        _model.LegacySessionAuth = LegacySessionAuth;
        _model.ShowWindow = ShowWindowByStart;
        await CloseWindow.Handle(Unit.Default);
    }

    public ReactiveCommand<Unit, Unit> CancelChanges { get; set; }

    public ReactiveCommand<Unit, Unit> UnloadLogsCommand { get; }

    private async Task UnloadLogsAsync()
    {
        // The suggested file name is only a default; an empty or null result from the dialog means
        // the user cancelled.
        var path = DiagnosticsCollectionManager.GetUniqueName("Studio");

        path = await ShowSaveFileDialogInteraction.Handle(path);

        if (!string.IsNullOrEmpty(path))
        {
            // Collection runs on a worker thread so the window stays responsive while logs are
            // gathered.
            await Task.Run(() => DiagnosticsCollectionManager.CollectDiagnostics(path));
        }
    }
}
