using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace UI.ViewModels.GoTo;

/// <summary>
/// One GoTo jump of a script as the tree shows it: the tree items (by id) that hold the GoTo step
/// and its target, the target step's own id, and both steps' numbers in the tree.
/// </summary>
public class GoToDependencyViewModel : ReactiveObject
{
    [Reactive] public string? SourceParentId { get; set; }

    [Reactive] public string? TargetParentId { get; set; }

    [Reactive] public string? TargetStepId { get; set; }

    [Reactive] public int SourceGlobalIndex { get; set; }

    [Reactive] public int? TargetGlobalIndex { get; set; }
}
