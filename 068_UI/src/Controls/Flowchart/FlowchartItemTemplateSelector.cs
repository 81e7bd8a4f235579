/*
 * Maps flowchart view models to the DataTemplate that draws them, and recycles the visuals those
 * templates create. Realize reuses a parked visual of the same view-model type when one exists and
 * builds one from SelectTemplate otherwise. Virtualize parks a visual in a per-type free list.
 * RemoveCachedItem takes a parked visual out for one view model. The free lists are the only
 * state, and a visual is either in use or in exactly one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI.ComponentModel;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using UI.Controls.Flowchart.Virtualization;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors.Conditional;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;
using UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.IfElse;
using UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.Switch;

namespace UI.Controls.Flowchart
{
    internal sealed class FlowchartItemTemplateSelector : DataTemplateSelector, IVisualFactory
    {
        /// <summary>
        /// Free lists of parked visuals keyed by the exact runtime type of the view model they last
        /// showed, so a reused visual always came from the same kind of view model.
        /// </summary>
        private readonly Dictionary<Type, List<Visual>> _cachedVMTypeToVisualMap;

        public FlowchartItemTemplateSelector()
        {
            _cachedVMTypeToVisualMap = new Dictionary<Type, List<Visual>>();
        }

        public DataTemplate SingleNodeTemplate { get; set; }

        public DataTemplate ContainerNodeTemplate { get; set; }

        public DataTemplate ArrowTemplate { get; set; }
        
        public DataTemplate ArrowConnectorTemplate { get; set; }
        
        public DataTemplate NodeConnectorTemplate { get; set; }

        public DataTemplate PathGraphNodeTemplate { get; set; }

        public DataTemplate StartNodeTemplate { get; set; }

        public DataTemplate EndNodeTemplate { get; set; }

        public DataTemplate CommentNodeTemplate { get; set; }
        
        #region Overrides of TemplateSelector
        
        /// <summary>
        /// Order matters. The Return check must come before the general SingleNodeViewModel check,
        /// or end nodes would get the single-node template. The specific container tests must
        /// likewise come before the ContainerNodeViewModel test.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is StartNodeViewModel)
                return StartNodeTemplate;
            
            // A single node whose step runs a Return activity is drawn as the flowchart's end
            // node.
            if (item is SingleNodeViewModel singleNodeVM &&
                singleNodeVM.Step is ExecutableStep executableStep && executableStep.ActivityType == typeof(Return))
                return EndNodeTemplate;
            
            if (item is CommentNodeViewModel)
                return CommentNodeTemplate;
            
            if (item is SingleNodeViewModel)
                return SingleNodeTemplate;
            
            if (item is IfNodeViewModel)
                return ContainerNodeTemplate;
            
            if (item is SwitchNodeViewModel)
                return ContainerNodeTemplate;
            
            if (item is ContainerNodeViewModel)
                return ContainerNodeTemplate;

            if (item is ArrowViewModel)
                return ArrowTemplate;

            if (item is ArrowConnectorViewModel)
                return ArrowConnectorTemplate;
            
            if (item is NodeConnectorViewModel)
                return NodeConnectorTemplate;

            if (item is PathGraphNodeViewModel)
                return PathGraphNodeTemplate;

            // Any view model type not listed has no template and throws.
            throw new System.NotImplementedException();
        }
        
        #endregion

        #region Implementation of IVisualFactory

        /// <summary>
        /// The item must be a FlowchartItemViewModel, and every template's content must implement
        /// IFlowchartItem, or the casts throw.
        /// </summary>
        public Visual Realize(object item)
        {
            var flowchartItemVM = (FlowchartItemViewModel)item;
            IFlowchartItem visualNode;

            if (_cachedVMTypeToVisualMap.TryGetValue(flowchartItemVM.GetType(), out var freeVisualsForVMType) && 
                freeVisualsForVMType.Any())
            {
                // A parked visual that last showed this same view model is preferred, so it can go
                // back to the state it had. Otherwise the first parked visual of the type is
                // taken.
                visualNode = freeVisualsForVMType.OfType<IFlowchartItem>().FirstOrDefault(x => x.PreviousViewModel == flowchartItemVM);
                visualNode ??= (IFlowchartItem)freeVisualsForVMType[0];
                freeVisualsForVMType.Remove((Visual)visualNode);
            }
            else
            {
                // No container is passed because SelectTemplate decides from the item alone.
                FrameworkTemplate main = SelectTemplate(flowchartItemVM, null);
                visualNode = (IFlowchartItem) main.LoadContent();
            }

            visualNode.SetRealizedState(flowchartItemVM);
            return (Visual) visualNode;
        }

        /// <summary>
        /// Returns false and parks nothing when the visual currently shows no view model, because
        /// there is no type to file it under.
        /// </summary>
        public bool Virtualize(Visual visual)
        {
            var visualNode = (IFlowchartItem) visual;
            var viewModel = visualNode.CurrentViewModel;
            
            if(viewModel == null)
                return false;
            
            var type = viewModel.GetType();

            if (!_cachedVMTypeToVisualMap.TryGetValue(type, out var freeVisuals))
            {
                freeVisuals = new List<Visual>();
                _cachedVMTypeToVisualMap.Add(type, freeVisuals);
            }
            
            // The list is created the first time a type is parked; later visuals of that type
            // share the same list.
            freeVisuals.Add(visual);
            visualNode.SetVirtualizedState();
            return true;
        }

        /// <summary>
        /// Returns null when nothing is parked for the item's type, or when no parked visual last
        /// showed this exact view model. On success the visual leaves the free list and will not be
        /// handed out again by Realize.
        /// </summary>
        public Visual RemoveCachedItem(object item)
        {
            var flowchartItemVM = (FlowchartItemViewModel)item;
            
            if (!_cachedVMTypeToVisualMap.TryGetValue(flowchartItemVM.GetType(), out var freeVisualsForVMType))
                return null;
            
            var cachedItem = freeVisualsForVMType.OfType<IFlowchartItem>().FirstOrDefault(x => x.PreviousViewModel == flowchartItemVM);

            if (cachedItem == null)
                return null;

            var visual = (Visual) cachedItem;
            freeVisualsForVMType.Remove(visual);
            
            return visual;
        }
        #endregion
    }
}
