/*
 * Exposes a command that raises an interaction with Unit in and out, so a view-side handler can do
 * the clipboard copy.
 */
using System.Reactive.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;

namespace Runner.Core.ViewModels.Controls;

public class BaloonTextViewModel : ReactiveObject {
    public ReactiveCommand<Unit, Unit> SetClipboardTextCommand { get; set; }
    public Interaction<Unit,Unit> SetClipboardTextInteration { get; } = new ();

    public BaloonTextViewModel() {
        SetClipboardTextCommand = ReactiveCommand.CreateFromTask(SetClipboardText);
    }

    /// <summary>
    /// Finishes only when a registered handler completes; with no handler, ReactiveUI throws
    /// UnhandledInteractionException.
    /// </summary>
    private async Task SetClipboardText() {
        await SetClipboardTextInteration.Handle(Unit.Default);
    }
}
