using System;
using System.Reactive;
using ReactiveUI;

namespace Runner.Core.ViewModels;

/// <summary>
/// What a view can take as its data type when it binds any Runner view model.
/// </summary>
public interface IViewModelBase
{
}

/// <summary>
/// Base for view models that can ask the view to open a parameter window for a given id.
/// </summary>
public class ViewModelBase : ReactiveObject, IViewModelBase
{
	public ReactiveUI.Interaction<Guid, Unit> ShowParameterWindow { get; } = new ReactiveUI.Interaction<Guid, Unit>();

}
