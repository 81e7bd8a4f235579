using System;
using System.Reactive;
using ReactiveUI;

namespace Runner.Core.ViewModels;

/// <summary>
/// Base for view models that can ask the view to open a parameter window for a given id.
/// </summary>
public class ViewModelBase : ReactiveObject
{
	public ReactiveUI.Interaction<Guid, Unit> ShowParameterWindow { get; } = new ReactiveUI.Interaction<Guid, Unit>();

}
