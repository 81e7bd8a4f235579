// Stands for ReactiveUI.Fody.Helpers.ReactiveAttribute of the ReactiveUI.Fody package (not served).
// The in-solution weaver (../Weaver) rewrites the setter of each marked auto-property into RaiseAndSetIfChanged.
namespace ReactiveUI.Fody.Helpers;

[AttributeUsage(AttributeTargets.Property)]
public sealed class ReactiveAttribute : Attribute
{
}
