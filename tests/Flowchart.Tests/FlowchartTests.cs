using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reactive.Linq;
using System.Threading.Tasks;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors.Conditional;
using VALVINOR.BaseActivities;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;
using UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.IfElse;
using VALVINOR;
using VALVINOR.Logic;
using Xunit;

namespace Flowchart.Tests;

public class FlowchartTests
{
    // As 068's Flowchart does: a root container over the script's logic, activated with the
    // flowchart; the view then reports node sizes and the steps are aligned.
    private static async Task<(FlowchartViewModel Flowchart, ContainerNodeViewModel Root)> OpenAsync(Script script)
    {
        var flowchart = new FlowchartViewModel { Script = script };
        var root = new ContainerNodeViewModel(null, script.Logic, flowchart);
        root.Init();
        flowchart.Activator.Activate();
        root.Activator.Activate();
        // Nodes are generated asynchronously on activation: wait until every step has its node.
        await WaitUntilAsync(() => Steps(script.Logic).All(s => flowchart.Items.OfType<NodeViewModel>().Any(n => n.Step == s)));

        foreach (var node in flowchart.Items.OfType<SingleNodeViewModel>())
            node.SetSize(120, 50);
        await flowchart.AlignStepsCommand.Execute();
        root.GenerateArrowsRecursive();
        // Arrows are updated without being awaited: wait until no more items come.
        var count = -1;
        await WaitUntilAsync(() => count == (count = flowchart.Items.Count), 100);
        return (flowchart, root);
    }

    private static IEnumerable<AbstractStep> Steps(AbstractStep step) => step.Childs.SelectMany(c => Steps(c).Prepend(c));

    private static async Task WaitUntilAsync(Func<bool> done, int pollMilliseconds = 20)
    {
        for (var waited = 0; waited < 10_000 && !done(); waited += pollMilliseconds)
            await Task.Delay(pollMilliseconds);
    }

    private static Script BuildScript() => new ScriptBuilder()
        .If(true).Do(b => b.Sleep(1)).ElseDo(b => b.Sleep(2))
        .While(false).Do(b => b.Sleep(3))
        .Try().Do(b => b.Sleep(4)).CatchDo(b => b.Sleep(5))
        .Build();

    private static bool HasArrow(FlowchartViewModel flowchart, NodeViewModel from, NodeViewModel to) =>
        flowchart.Items.OfType<ArrowViewModel>().Any(a =>
            a.SourceNodeConnector.ParentNode == from && a.EndArrowConnector.AttachedNode == to);

    [Fact]
    public void ScriptWithIfLoopAndTry_BecomesNodesAndConnectors() => UiThread.Run(async () =>
    {
        var (flowchart, root) = await OpenAsync(BuildScript());

        var top = root.ChildNodes;
        Assert.Equal(4, top.Count);
        Assert.IsType<StartNodeViewModel>(top[0]);
        var ifNode = Assert.IsType<IfNodeViewModel>(top[1]);
        var loop = Assert.IsType<ContainerNodeViewModel>(top[2]);
        var tryNode = Assert.IsType<FixedChildsContainerNodeViewModel>(top[3]);

        Assert.Collection(ifNode.ChildNodes,
            t => Assert.Single(Assert.IsType<IfTrueNodeViewModel>(t).ChildNodes),
            f => Assert.Single(Assert.IsType<IfFalseNodeViewModel>(f).ChildNodes));
        Assert.Equal(3, tryNode.ChildNodes.Count); // try, catch, finally
        var loopBody = Assert.Single(loop.ChildNodes);

        // Flow: start -> if -> loop -> try, and the loop header leads into its body.
        Assert.True(HasArrow(flowchart, top[0], ifNode));
        Assert.True(HasArrow(flowchart, ifNode, loop));
        Assert.True(HasArrow(flowchart, loop, tryNode));
        Assert.Contains(flowchart.Items.OfType<ArrowViewModel>(), a =>
            a.SourceNodeConnector is InternalContainerHeaderConnectorViewModel && a.SourceNodeConnector.ParentNode == loop
            && a.EndArrowConnector.AttachedNode == loopBody);

        // Containers are laid out around their children, one below the other at the top level.
        Assert.True(ifNode.Y + ifNode.Height < loop.Y);
        Assert.True(loopBody.X > loop.X && loopBody.Y > loop.Y + loop.HeaderHeight);
        Assert.True(loop.Width >= loopBody.X + loopBody.Width - loop.X);
    });

    [Fact]
    public void MovingAndResizingNode_WritesBackToStep_AndStepMovesNode() => UiThread.Run(async () =>
    {
        var (_, root) = await OpenAsync(new ScriptBuilder().Sleep(1).Sleep(2).Build());
        var node = Assert.IsType<SingleNodeViewModel>(root.ChildNodes[2]);
        var (x, y) = (node.X, node.Y);

        node.IsDragging = true;
        node.SetPosition(x + 40, y + 30);
        node.IsDragging = false;
        node.IsResizing = true;
        node.SetSize(200, 80);
        node.IsResizing = false;
        await Task.Delay(100);

        Assert.Equal(new Vector2(x + 40, y + 30), node.Step.PositionOnFlowchart);
        Assert.Equal((200f, 80f), (node.Step.WidthOnFlowchart, node.Step.HeightOnFlowchart));

        // A position set on the step (undo, another view) moves the node.
        node.Step.SetFlowchartStepPosition(new Vector2(300, 400), false);
        await Task.Delay(100);
        Assert.Equal((300f, 400f), (node.X, node.Y));
    });

    [Fact]
    public void PointerOverCanvas_ShowsConnectors_AndCtrlDragDropsStepIntoContainer() => UiThread.Run(async () =>
    {
        var script = new ScriptBuilder().Sleep(1).While(false).Do(b => b.Sleep(3)).Build();
        var (flowchart, root) = await OpenAsync(script);
        foreach (var item in flowchart.Items)
            item.IsDisplayed = true; // as 068 realizes every item in view
        var step = root.ChildNodes[1];
        var loop = Assert.IsType<ContainerNodeViewModel>(root.ChildNodes[2]);

        // As 068's Flowchart reports the pointer on every move: near the step, then far from it.
        flowchart.SetMousePosition(new Vector2(step.X - 10, step.Y + 10));
        Assert.All(step.NodeConnectors, c => Assert.True(c.IsVisible));
        flowchart.SetMousePosition(new Vector2(step.X - 100, step.Y + 10));
        Assert.All(step.NodeConnectors, c => Assert.False(c.IsVisible));

        // A Ctrl-drag of the step over the loop, as 068's Node drives it, and its drop there.
        var pos = new Vector2(loop.X + 5, loop.Y + loop.Height - 5);
        step.IsDragging = true;
        step.IsDraggingOverContainer = true;
        flowchart.SetMousePosition(pos);
        step.SetPosition(pos.X - 10, pos.Y - 10);
        Assert.True(loop.IsDragOver);
        step.IsDragging = false;
        await step.DropCommand.Execute(pos);
        step.IsDraggingOverContainer = false;

        Assert.Same(loop.Step, step.Step.Parent);
        Assert.False(loop.IsDragOver);
    });

    [Fact]
    public void DraggingSelectedLoopWithSelectedInnerLoop_MovesInnerBodyOnce() => UiThread.Run(async () =>
    {
        var script = new ScriptBuilder().While(false).Do(b => b.While(false).Do(c => c.Sleep(1))).Build();
        var (_, root) = await OpenAsync(script);
        var outer = Assert.IsType<ContainerNodeViewModel>(root.ChildNodes[1]);
        var inner = Assert.IsType<ContainerNodeViewModel>(Assert.Single(outer.ChildNodes));
        var body = Assert.Single(inner.ChildNodes);
        var (innerX, bodyX) = (inner.X, body.X);

        // Both loops selected, the outer one dragged 40 to the right: the inner body keeps its place in its loop.
        outer.Select();
        inner.Select();
        outer.IsDragging = true;
        outer.SetPosition(outer.X + 40, outer.Y);
        outer.IsDragging = false;

        Assert.Equal(innerX + 40, inner.X);
        Assert.Equal(bodyX + 40, body.X);
    });

    [Fact]
    public void GoToArrow_IsRoutedAroundNodes() => UiThread.Run(async () =>
    {
        var script = new ScriptBuilder().Sleep(1).Sleep(2).WithStep<ConditionalGoTo>().Sleep(3).Build();
        var target = script.Logic.Childs[0];
        ((ExecutableStep)script.Logic.Childs[2]).InPropertyValues.First(p => p.Property.IsGoToTargetSelector).SetValue(target.Id, false);
        var (flowchart, root) = await OpenAsync(script);

        var goTo = Assert.IsType<ConditionalGoToNodeViewModel>(root.ChildNodes[3]);
        var arrow = flowchart.Items.OfType<ArrowViewModel>().Single(a => a.SourceNodeConnector is GoToConditionTrueConnectorViewModel);
        Assert.Same(goTo, arrow.SourceNodeConnector.ParentNode);
        Assert.Same(root.ChildNodes[1], arrow.EndArrowConnector.AttachedNode);
        // Its ordinary exit leads on to the next step.
        Assert.Contains(flowchart.Items.OfType<ArrowViewModel>(), a =>
            a.SourceNodeConnector == goTo.BottomMiddleNodeConnector && a.EndArrowConnector.AttachedNode == root.ChildNodes[4]);

        // The route goes back up beside the nodes: straight segments, and no bend inside a node.
        var path = arrow.Path;
        Assert.True(path.Count > 2, string.Join(" ", path));
        for (var i = 1; i < path.Count; i++)
            Assert.True(path[i].X == path[i - 1].X || path[i].Y == path[i - 1].Y, string.Join(" ", path));
        foreach (var bend in path.Skip(1).Take(path.Count - 2))
            Assert.DoesNotContain(root.ChildNodes.Skip(1), n => n.X < bend.X && bend.X < n.X + n.Width && n.Y < bend.Y && bend.Y < n.Y + n.Height);

        // The jump arrow's end dragged onto another node, as 068's ArrowConnector drives it, retargets the jump.
        var other = root.ChildNodes[2];
        arrow.EndArrowConnector.IsDragging = true;
        await arrow.EndArrowConnector.MoveOnDragCommand.Execute(new Vector2(other.X + other.Width / 2, other.Y + other.Height / 2));
        arrow.EndArrowConnector.IsDragging = false;
        Assert.Equal(other.Step.Id, goTo.Step.GoToTargetId);
    });
}
