// Stands for ReactiveUI.Fody.Helpers.ObservableAsPropertyAttribute of the ReactiveUI.Fody package (not served).
// The in-solution weaver (../Weaver) makes the marked getter read the ObservableAsPropertyHelper field "$Name"
// that ToPropertyEx fills.
namespace ReactiveUI.Fody.Helpers;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
public sealed class ObservableAsPropertyAttribute : Attribute
{
}
