using VALVINOR.XPath;
using ReactiveUI.Fody.Helpers;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

/// <summary>
/// The element being edited in the picker; XPathSettings is null until an element is picked.
/// </summary>
public sealed class ElementInformationViewModel : ActivatableViewModel
{
	[Reactive]
	public XPathSettings? XPathSettings { get; set; }
}
