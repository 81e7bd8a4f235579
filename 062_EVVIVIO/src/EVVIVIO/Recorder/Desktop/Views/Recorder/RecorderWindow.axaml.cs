using System.Reactive.Disposables;
using Avalonia.ReactiveUI;
using EVVIVIO.Recorder.Mvvm.ViewModels;
using ReactiveUI;

namespace EVVIVIO.Recorder.Desktop.Views.Recorder;

/// <summary>
/// The recorded actions; activating it starts recording, and the window closes once the actions are sent to Studio.
/// </summary>
public partial class RecorderWindow : ReactiveWindow<RecorderViewModel>
{
    public RecorderWindow()
    {
        InitializeComponent();
        this.WhenActivated(d => ViewModel!.CompleteCommand.Subscribe(_ => Close()).DisposeWith(d));
    }
}
