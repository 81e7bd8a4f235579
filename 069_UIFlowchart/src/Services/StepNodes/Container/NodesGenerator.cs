/*
 * Keeps a container node's list of child node view models in step with its step's child
 * collection. Activation subscribes to the step's child-collection changes and builds nodes for
 * the existing children. After that, each added step gets a node that is created, inserted at the
 * matching index, initialised and put on the flowchart, and each removed step has its node taken
 * out. Every added node goes through the same notify-and-subscribe path, so its property and
 * bounds changes are forwarded through the container's delegates, and removal reverses that. Root
 * containers keep a start node at index 0, which shifts every other index by one.
 */
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DynamicData;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using ReactiveUI;
using UI.Flowchart.Enums;
using UI.Flowchart.Models;
using UI.Flowchart.Models.EventArgs;
using VALVINOR.BaseActivities;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;
using UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.IfElse;
using UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.Switch;
using UI.Flowchart.ViewModels.StepNodes.Virtual;
using ContainerNodeViewModel = UI.Flowchart.ViewModels.StepNodes.Containers.ContainerNodeViewModel;

namespace UI.Flowchart.Services.StepNodes.Container
{
    internal sealed class NodesGenerator : ReactiveObject
    {
        /// <summary>
        /// Activity types with a dedicated node view model; types not listed fall through to the
        /// container, comment or single-node choices in CreateNodeViewModel.
        /// </summary>
        private readonly Dictionary<Type, Func<ContainerNodeViewModel, ExecutableStep, NodeViewModel>>
            _activityTypeToNodeMap;

        private readonly ContainerNodeViewModel _containerNode;
        /// <summary>
        /// The container's child node list; its indices mirror the step's Childs, plus one on the
        /// root for the start node.
        /// </summary>
        private readonly ISourceList<NodeViewModel> _childNodesSource;
        /// <summary>
        /// Both delegates are supplied by the owning container, so node events and child-list
        /// changes are raised through it.
        /// </summary>
        private readonly Action<NodeViewModel, NodeActionEventArgs> _raiseNodeActionEventDelegate;
        private readonly Action<ChildCollectionChangedEventArgs> _raiseChildCollectionChangedDelegate;

        internal NodesGenerator(ContainerNodeViewModel containerNode,
            ISourceList<NodeViewModel> childNodesSource,
            Action<NodeViewModel, NodeActionEventArgs> raiseNodeActionEventDelegate,
            Action<ChildCollectionChangedEventArgs> raiseChildCollectionChangedDelegate)
        {
            _activityTypeToNodeMap = new Dictionary<Type, Func<ContainerNodeViewModel, ExecutableStep, NodeViewModel>>
            {
                {
                    typeof(If),
                    (parentNode, step) => new IfNodeViewModel(parentNode, step, parentNode.Flowchart)
                },
                {
                    typeof(IfTrue),
                    (parentNode, step) => new IfTrueNodeViewModel(parentNode, step, parentNode.Flowchart)
                },
                {
                    typeof(IfFalse),
                    (parentNode, step) => new IfFalseNodeViewModel(parentNode, step, parentNode.Flowchart)
                },
                {
                    typeof(ElseIf),
                    (parentNode, step) => new ElseIfNodeViewModel(parentNode, step, parentNode.Flowchart)
                },
                {
                    typeof(Switch),
                    (parentNode, step) => new SwitchNodeViewModel(parentNode, step, parentNode.Flowchart)
                },
                {
                    typeof(DefaultCase),
                    (parentNode, step) => new DefaultCaseNodeViewModel(parentNode, step, parentNode.Flowchart)
                },
                {
                    typeof(Case),
                    (parentNode, step) => new CaseNodeViewModel(parentNode, step, parentNode.Flowchart)
                },
                {
                    typeof(GoToStep),
                    (parentNode, step) => new GoToNodeViewModel(parentNode, step, parentNode.Flowchart)
                },
                {
                    typeof(ReturnFromContainer),
                    (parentNode, step) => new ReturnFromContainerNodeViewModel(parentNode, step, parentNode.Flowchart)
                },
                {
                    typeof(ConditionalGoTo),
                    (parentNode, step) => new ConditionalGoToNodeViewModel(parentNode, step,
                        parentNode.Flowchart)
                },
            };

            _containerNode = containerNode;
            _childNodesSource = childNodesSource;
            _raiseNodeActionEventDelegate = raiseNodeActionEventDelegate;
            _raiseChildCollectionChangedDelegate = raiseChildCollectionChangedDelegate;
        }

        /// <summary>
        /// The handler is subscribed before generation, so steps added while generation awaits are
        /// seen by it; the duplicate check in CreateAndInsertChildNodeFromStep keeps them from
        /// being inserted twice.
        /// </summary>
        internal async Task ActivateAsync(CompositeDisposable d)
        {
            if (_containerNode.Step is null)
            {
                return;
            }

            _containerNode.Step.Childs.CollectionChanged += HandleStepChildsCollectionChanged;

            await GenerateChildNodesAsync();
        }

        /// <summary>
        /// Only detaches the collection handler; existing child nodes and their event subscriptions
        /// stay in place.
        /// </summary>
        internal void Deactivate()
        {
            if (_containerNode.Step is null)
            {
                return;
            }

            _containerNode.Step.Childs.CollectionChanged -= HandleStepChildsCollectionChanged;
        }

        /// <summary>
        /// Takes over a node dragged in from elsewhere: it is re-parented, repositioned by
        /// SetMinPosRelativeToParent and ClipPos, and its own children are moved by however far
        /// that repositioning moved it. Example: a node at (10, 40) ending at (30, 40) gives dx 20
        /// and dy 0, so its children shift 20 to the right.
        /// </summary>
        internal void AddNodeBeingDropped(NodeViewModel node)
        {
            var xBeforeDrop = node.X;
            var yBeforeDrop = node.Y;

            node.SetNewParent(_containerNode);

            node.SetMinPosRelativeToParent();
            node.ClipPos();

            // The node is appended at the end, unlike nodes built from steps, which are inserted
            // at the step's index.
            _childNodesSource.Add(node);

            var xAfterDrop = node.X;
            var yAfterDrop = node.Y;
            var dx = xAfterDrop - xBeforeDrop;
            var dy = yAfterDrop - yBeforeDrop;

            node.NodeDragService.ShiftChildItems(dx, dy);

            RaiseNodeAddedAndSubscribeOnNodeEvents(node);
        }

        internal async Task GenerateChildNodesAsync()
        {
            if (_containerNode.Step is null)
            {
                return;
            }

            // The start node is created only when none exists, so a second generation pass does
            // not add another.
            if (_containerNode.IsRoot && !_childNodesSource.Items.OfType<StartNodeViewModel>().Any())
            {
                StartNodeViewModel startNode = new StartNodeViewModel(_containerNode, _containerNode.Flowchart);
                startNode.Init();
                Insert(0, startNode);
                await startNode.AddToFlowchartAsync();
            }

            // Steps that already have a node get null back and are skipped, so running this again
            // only fills gaps.
            foreach (AbstractStep step in _containerNode.Step.Childs)
            {
                NodeViewModel? newNode = CreateAndInsertChildNodeFromStep(step);

                if (newNode is null)
                {
                    continue;
                }

                RaiseNodeAddedAndSubscribeOnNodeEvents(newNode);

                await newNode.AddToFlowchartAsync();
            }
        }

        /// <summary>
        /// This is async void because it is an event handler; each added or removed step is
        /// processed in turn, awaiting the previous one. Replace, Move and Reset notifications are
        /// not handled.
        /// </summary>
        private async void HandleStepChildsCollectionChanged(object? sender,
            NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems is not null)
            {
                foreach (AbstractStep step in e.NewItems)
                {
                    await HandleStepAddedAsync(step);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems is not null)
            {
                foreach (AbstractStep step in e.OldItems)
                {
                    await HandleStepRemovedAsync(step);
                }
            }
        }

        private async Task HandleStepAddedAsync(AbstractStep addedStep)
        {
            var newNode = CreateAndInsertChildNodeFromStep(addedStep);

            if (newNode is null)
            {
                return;
            }

            RaiseNodeAddedAndSubscribeOnNodeEvents(newNode);

            await newNode.AddToFlowchartAsync();
            // Arrows are refreshed only on this path, not during bulk generation.
            await newNode.UpdateArrowsAsync();
        }

        private async Task HandleStepRemovedAsync(AbstractStep removedStep)
        {
            // If the step is still present in Childs, for example when the same instance appears
            // more than once, its node is kept.
            if (_containerNode.Step is null || _containerNode.Step.Childs.Contains(removedStep))
            {
                return;
            }

            var removedNode = _childNodesSource.Items.FirstOrDefault(x => x.Step == removedStep);

            if (removedNode is null)
            {
                return;
            }

            _childNodesSource.Remove(removedNode);

            // A node flagged as being dropped is detached from this container without being
            // removed from the flowchart; the flag is cleared afterwards so later removals behave
            // normally.
            if (!removedNode.IsBeingDropped)
            {
                await removedNode.RemoveFromFlowchartAsync();
            }

            RaiseNodeRemovedAndUnsubscribeFromNodeEvents(removedNode);

            removedNode.IsBeingDropped = false;
        }

        private NodeViewModel? CreateAndInsertChildNodeFromStep(AbstractStep step)
        {
            // Returns null when a node already exists for this step, matched by reference, which
            // guards against double insertion from generation and change events.
            if (_containerNode.Step is null || _childNodesSource.Items.Any(n => n.Step == step))
            {
                return null;
            }

            var stepIndex = _containerNode.Step.Childs.IndexOf(step);
            // The root's start node occupies index 0, so step index 2 goes to list index 3; other
            // containers use the step index directly.
            var insertionIndex = _containerNode.IsRoot
                ? stepIndex + 1
                : stepIndex;
            var newNode = CreateNodeViewModel(_containerNode, step);

            _childNodesSource.Insert(insertionIndex, newNode);

            return newNode;
        }

        private NodeViewModel CreateNodeViewModel(ContainerNodeViewModel parentContainerNode, AbstractStep step)
        {
            NodeViewModel newNode;

            // Branch order matters. A mapped activity type wins even when the step has children.
            // Next, a step that has children and either cannot take new ones or restricts them
            // gets a fixed-children container. Then anything that can have or has children gets a
            // general container. Example: CanHasChilds true, AllowedChildren set and HaveChilds
            // false gives a plain ContainerNodeViewModel.
            if (step is ExecutableStep executableStep
                && _activityTypeToNodeMap.TryGetValue(executableStep.ActivityType, out var factory))
            {
                newNode = factory(parentContainerNode, executableStep);
            }
            else if ((!step.CanHasChilds || step.AllowedChildren is not null) && step.HaveChilds)
            {
                newNode = new FixedChildsContainerNodeViewModel(parentContainerNode, step, parentContainerNode.Flowchart);
            }
            else if (step.CanHasChilds || step.HaveChilds)
            {
                newNode = new ContainerNodeViewModel(parentContainerNode, step, parentContainerNode.Flowchart);
            }
            else
            {
                // Leaf steps: comments get their own view model, while unresolved and all other
                // steps share SingleNodeViewModel.
                switch (step)
                {
                    case CommentStep comment:
                        newNode = new CommentNodeViewModel(parentContainerNode, comment, parentContainerNode.Flowchart);
                        break;
                    case UnresolvedStep unresolvedStep:
                        newNode = new SingleNodeViewModel(parentContainerNode, unresolvedStep, parentContainerNode.Flowchart);
                        break;
                    default:
                        newNode = new SingleNodeViewModel(parentContainerNode, step, parentContainerNode.Flowchart);
                        break;
                }
            }

            // Init runs here, before the caller inserts the node into the list.
            newNode.Init();

            return newNode;
        }

        private void Insert(int index, NodeViewModel node)
        {
            _childNodesSource.Insert(index, node);
        }

        /// <summary>
        /// Listeners are told about the node before its events are subscribed.
        /// </summary>
        private void RaiseNodeAddedAndSubscribeOnNodeEvents(NodeViewModel node)
        {
            ChildCollectionChangedEventArgs childEventArgs =
                new ChildCollectionChangedEventArgs(node, ChildCollectionChangedAction.Added);

            _raiseChildCollectionChangedDelegate(childEventArgs);

            node.PropertyChanged += HandleNodePropertyChanged;
            node.BoundsChanged += HandleNodeBoundsChanged;
        }

        private void RaiseNodeRemovedAndUnsubscribeFromNodeEvents(NodeViewModel node)
        {
            ChildCollectionChangedEventArgs childEventArgs =
                new ChildCollectionChangedEventArgs(node, ChildCollectionChangedAction.Removed);

            _raiseChildCollectionChangedDelegate(childEventArgs);

            node.PropertyChanged -= HandleNodePropertyChanged;
            node.BoundsChanged -= HandleNodeBoundsChanged;
        }

        /// <summary>
        /// Property and bounds changes are dropped, not queued, while any node on the flowchart is
        /// being dragged.
        /// </summary>
        private void HandleNodePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs? e)
        {
            if (_containerNode.Flowchart.IsAnyNodeDragging)
            {
                return;
            }

            _raiseNodeActionEventDelegate((NodeViewModel)sender!, new NodeActionEventArgs(e!));
        }

        private void HandleNodeBoundsChanged(object? sender, BoundsChangedEventArgs e)
        {
            if (_containerNode.Flowchart.IsAnyNodeDragging)
            {
                return;
            }

            _raiseNodeActionEventDelegate((NodeViewModel)sender!, new NodeActionEventArgs(e));
        }
    }
}
