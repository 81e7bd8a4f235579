/*
 * Keeps a comment node's Comment and its CommentStep's Text in sync both ways while the view model
 * is active. Both bindings are disposed through the CompositeDisposable on deactivation.
 */
using VALVINOR.Logic;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Disposables;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.ViewModels.StepNodes;

public class CommentNodeViewModel : SingleNodeViewModel
{
	[Reactive]
	public string Comment { get; set; }

	public CommentNodeViewModel(ContainerNodeViewModel parentContainerNode, CommentStep step, FlowchartViewModel flowchart)
		: base(parentContainerNode, step, flowchart)
	{
		this.WhenActivated((CompositeDisposable d) =>
		{
			// The step-to-view binding is set first, so Comment holds the step's text before the
			// reverse binding writes back.
			step.WhenAnyValue(x => x.Text).BindTo(this, x => x.Comment).DisposeWith(d);
			this.WhenAnyValue(x => x.Comment).BindTo(step, x => x.Text).DisposeWith(d);
		});
	}
}
