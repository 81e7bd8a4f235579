/*
 * Shows a conditional go-to step as a node with two exits. A plain bottom connector is the default
 * output, and a right connector carries the condition-true branch. A dedicated generator builds
 * the arrows. A script modifier for the true-branch connector is added after the base ones.
 */
using VALVINOR.Logic;
using System.Collections.Generic;
using UI.Flowchart.Enums;
using UI.Flowchart.Services.ArrowsGenerators;
using UI.Flowchart.Services.ScriptModifiers;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors.Conditional;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.ViewModels.StepNodes;

public sealed class ConditionalGoToNodeViewModel : SingleNodeViewModel
{
	public ConditionalGoToNodeViewModel(ContainerNodeViewModel parentContainerNode, ExecutableStep step, FlowchartViewModel flowchart)
		: base(parentContainerNode, step, flowchart)
	{
	}

	internal override NodeConnectorViewModel GetDefaultOutputConnector()
	{
		return base.BottomMiddleNodeConnector;
	}

	private protected override INodeArrowsGenerator InitArrowsGenerator()
	{
		return new ConditionalGoToNodeArrowsGenerator(this);
	}

	/// <summary>
	/// Both connectors sit at index 0 on their sides. They are added to _nodeConnectors as well as
	/// to the named properties, so the list and the properties hold the same two objects.
	/// </summary>
	private protected override void InitConnectors()
	{
		base.BottomMiddleNodeConnector = new NodeConnectorViewModel(this, _flowchart, NodeSide.Bottom, 0);
		base.RightMiddleNodeConnector = new GoToConditionTrueConnectorViewModel(this, _flowchart, NodeSide.Right, 0);
		_nodeConnectors.Add(base.BottomMiddleNodeConnector);
		_nodeConnectors.Add(base.RightMiddleNodeConnector);
	}

	private protected override void CreateScriptModifiers(List<INodeConnectorScriptModifier> scriptModifiers)
	{
		// The base modifiers go in first, and the true-branch modifier is added after them.
		base.CreateScriptModifiers(scriptModifiers);
		scriptModifiers.Add(new GoToConditionTrueConnectorScriptModifier(this));
	}
}
