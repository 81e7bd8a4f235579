using System;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using UI.Flowchart.Models;

namespace UI.Flowchart.ViewModels
{
    /// <summary>
    /// Anything drawn on the flowchart: nodes, connectors, arrows. Activated while it is in the
    /// flowchart's item list.
    /// </summary>
    public abstract class FlowchartItemViewModel : ReactiveObject, IActivatableViewModel
    {
        private protected readonly FlowchartViewModel _flowchart;

        protected FlowchartItemViewModel(FlowchartViewModel flowchart)
        {
            _flowchart = flowchart;
            Activator = new ViewModelActivator();
            SelectCommand = ReactiveCommand.Create<bool>(CommandToSelect);
        }

        public ViewModelActivator Activator { get; }

        public FlowchartViewModel Flowchart => _flowchart;

        [Reactive] public bool IsVisible { get; set; }

        /// <summary>
        /// Set by the view while a visual shows this item.
        /// </summary>
        [Reactive] public bool IsDisplayed { get; set; }

        [Reactive] public int ZIndex { get; set; }

        [Reactive] public bool IsSelected { get; private set; }

        /// <summary>
        /// Asks the view to draw this item ahead of others when it is added.
        /// </summary>
        public bool HighDisplayPriorityOnAddition { get; set; }

        /// <summary>
        /// The argument is true for a multi-select click, which toggles this item alone.
        /// </summary>
        public ReactiveCommand<bool, Unit> SelectCommand { get; }

        internal virtual bool Display => IsVisible;

        public event EventHandler<BoundsChangedEventArgs>? BoundsChanged;

        public void Select() => IsSelected = true;

        public void Deselect() => IsSelected = false;

        internal abstract void AddToPosition(float xChange, float yChange);

        internal abstract RectangleBounds GetBounds(float xOffsetAddition = 0, float yOffsetAddition = 0);

        internal virtual void Hide() => IsVisible = false;

        internal virtual void Show() => IsVisible = true;

        internal virtual Task AddToFlowchartAsync() => _flowchart.AddItemToFlowchartAsync(this);

        internal virtual Task RemoveFromFlowchartAsync() => _flowchart.RemoveItemFromFlowchartAsync(this);

        internal void RaiseBoundsChanged(BoundsChangedEventArgs e) => BoundsChanged?.Invoke(this, e);

        private void CommandToSelect(bool isMultiSelect)
        {
            if (isMultiSelect)
            {
                IsSelected = !IsSelected;
                return;
            }

            _flowchart.DeselectAllExceptOneItem(this);
            Select();
        }
    }
}
