/*
 * Shows visuals for data objects on a Canvas template part. Visuals are created through
 * VisualFactory and handed back to it when no longer needed. A realization pass asks
 * DataObjectsProvider for the visible objects, or for all of them when not virtualizing, and
 * creates any visual not yet present. It then virtualizes every mapped object the pass did not
 * touch. The pass runs as an iterator stepped by Input-priority dispatcher callbacks, one batch
 * per step, so input is handled between batches. Batch sizes adapt to aim at about 10 ms each.
 * Provider events add or remove single objects between passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using UI.Controls.Flowchart.Virtualization;
using UI.Flowchart.Services.Flowchart;

namespace UI.Controls.Flowchart.Virtualization
{
    /// <summary>
    /// Without a Canvas under this name in the template, visuals are still created and mapped but
    /// are not added to any panel.
    /// </summary>
    [TemplatePart(
        Name = ItemsCanvasPartName,
        Type = typeof(Canvas)
    )]
    public sealed class VirtualContainer : Control
    {
        /// <summary>
        /// Receives the largest number of items to process and returns how many it processed. A
        /// return below that number tells the worker the source is exhausted.
        /// </summary>
        private delegate int QuantizedWorkHandler(int quantum);

        /// <summary>
        /// Floor for both batch sizes, however slow a batch turns out to be.
        /// </summary>
        private const int MinimumQuantum = 10;
        private const int ThrottlingLimit = 0;
        /// <summary>
        /// Target duration of a single batch; batch sizes are rescaled toward it after each one.
        /// </summary>
        private const long IdealDurationMilliseconds = 10;

        private const string ItemsCanvasPartName = "PART_ItemsCanvas";

        private Canvas _itemsCanvas;

        /// <summary>
        /// Pending dispatcher step of the running pass, or null when no pass is running. Clearing
        /// it also tells a step in progress not to schedule another.
        /// </summary>
        private DispatcherOperation _realizeOperation;
        /// <summary>
        /// Counts of visuals created and virtualized since RealizationCompleted last fired. Any
        /// non-zero count makes the next completed pass raise the event.
        /// </summary>
        private int _itemsAdded;
        private int _itemsRemoved;

        /// <summary>
        /// The quanta are fields, not locals, so the batch size learned in one pass carries over
        /// into the next.
        /// </summary>
        private int _realizationQuantum = MinimumQuantum;
        private int _virtualizationQuantum = 50;

        /// <summary>
        /// Keys are the data objects that currently have a visual. A key absent from a pass's
        /// realized set is virtualized at the end of that pass.
        /// </summary>
        private readonly Dictionary<object, Visual> _visualMap;
        private readonly Stopwatch _throttlingWorkerWatch;
        /// <summary>
        /// Drained on the dispatcher at the end of each completed pass, before RealizationCompleted
        /// is raised.
        /// </summary>
        private readonly Queue<Action> _realizationDelegates;

        public static readonly DependencyProperty VisualFactoryProperty = DependencyProperty.Register(
            nameof(VisualFactory),
            typeof(IVisualFactory),
            typeof(VirtualContainer),
            new FrameworkPropertyMetadata(null)
        );

        public static readonly DependencyProperty DataObjectsProviderProperty = DependencyProperty.Register(
            nameof(DataObjectsProvider),
            typeof(IDataObjectsProvider),
            typeof(VirtualContainer),
            new FrameworkPropertyMetadata(null, HandleDataObjectsProviderChanged)
        );

        /// <summary>
        /// False realizes every object the provider has; true realizes only the visible ones and
        /// virtualizes the rest. Changing it restarts realization.
        /// </summary>
        public static readonly DependencyProperty IsVirtualizingProperty = DependencyProperty.Register(
            nameof(IsVirtualizing),
            typeof(bool),
            typeof(VirtualContainer),
            new FrameworkPropertyMetadata(false, HandleIsVirtualizingChanged)
        );

        public VirtualContainer()
        {
            _visualMap = new Dictionary<object, Visual>();
            _throttlingWorkerWatch = new Stopwatch();
            _realizationDelegates = new Queue<Action>();
        }

        static VirtualContainer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(VirtualContainer),
                new FrameworkPropertyMetadata(typeof(VirtualContainer))
            );
        }

        public IVisualFactory VisualFactory
        {
            get => (IVisualFactory)GetValue(VisualFactoryProperty);
            set => SetValue(VisualFactoryProperty, value);
        }

        public IDataObjectsProvider DataObjectsProvider
        {
            get => (IDataObjectsProvider)GetValue(DataObjectsProviderProperty);
            set => SetValue(DataObjectsProviderProperty, value);
        }

        private static void HandleDataObjectsProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Handlers move from the old provider to the new one, however the property is set.
            if (d is not VirtualContainer container)
            {
                return;
            }

            if (e.OldValue is IDataObjectsProvider oldProvider)
            {
                oldProvider.DataObjectAdded -= container.HandleDataObjectAdded;
                oldProvider.DataObjectRemoved -= container.HandleDataObjectRemoved;
            }

            if (e.NewValue is IDataObjectsProvider newProvider)
            {
                newProvider.DataObjectAdded += container.HandleDataObjectAdded;
                newProvider.DataObjectRemoved += container.HandleDataObjectRemoved;
            }
        }

        public bool IsVirtualizing
        {
            get => (bool)GetValue(IsVirtualizingProperty);
            set => SetValue(IsVirtualizingProperty, value);
        }

        /// <summary>
        /// A live view of the map's values, so it changes as passes and provider events add or
        /// remove visuals.
        /// </summary>
        public IEnumerable<Visual> RealizedItems => _visualMap.Values;

        public event EventHandler RealizationCompleted;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _itemsCanvas = GetTemplateChild(ItemsCanvasPartName) as Canvas;
        }

        public Canvas GetCanvas()
        {
            return _itemsCanvas;
        }

        /// <summary>
        /// Aborts any pass in progress and starts a new one from scratch, so the provider's objects
        /// are enumerated afresh.
        /// </summary>
        public void InvalidateReality()
        {
            CancelRealization();

            RealizeCoreWithThrottling();
        }

        public void CancelRealization()
        {
            if (_realizeOperation is not null)
            {
                _realizeOperation.Abort();
                _realizeOperation = null;
            }
        }

        private void RealizeCoreWithThrottling()
        {
            IEnumerator enumerator = null;

            Action action = null;

            // Each call advances the pass by one batch. The closure keeps the iterator between
            // callbacks and posts itself again while work remains and the pass has not been
            // cancelled.
            action =
                () =>
                {
                    enumerator = RealizeCore(enumerator);
                    if ((enumerator is not null) && (_realizeOperation is not null))
                    {
                        // Input priority lets pending user input run between batches.
                        _realizeOperation = Dispatcher.CurrentDispatcher.BeginInvoke(action, DispatcherPriority.Input);
                    }
                    else
                    {
                        _realizeOperation = null;
                    }
                };

            _realizeOperation = Dispatcher.CurrentDispatcher.BeginInvoke(action, DispatcherPriority.Input);
        }

        private IEnumerator RealizeCore(IEnumerator enumerator)
        {
            // The first step of a pass creates the iterator; later steps resume it.
            enumerator ??= RealizeOverride();
            if (enumerator.MoveNext())
            {
                return enumerator;
            }

            // Cleared before the completion callbacks, so code they run sees no pass in progress
            // and can start a new one.
            _realizeOperation = null;

            InvokeRealizationCompleted();

            return null;
        }

        /// <summary>
        /// Two phases, realize then virtualize, and each yield ends one batch and returns control
        /// to the dispatcher.
        /// </summary>
        private IEnumerator RealizeOverride()
        {
            IEnumerator<object> itemEnumerator = null;
            HashSet<object> realizedItems = new HashSet<object>();

            IEnumerable<object> fromDataObjects;

            if (IsVirtualizing)
            {
                fromDataObjects = DataObjectsProvider.GetVisibleDataObjects();
            }
            else
            {
                fromDataObjects = DataObjectsProvider.GetAllDataObjects();
            }

            itemEnumerator = fromDataObjects.GetEnumerator();

            // Realize

            QuantizedWorkHandler realizeHandler = (int realizationQuantum) =>
            {
                return RealizeItems(itemEnumerator, realizedItems, realizationQuantum);
            };

            // Keeps yielding while each batch fills its whole quantum, because a full batch means
            // more items may remain.
            while (SelfThrottlingWorker(ref _realizationQuantum, realizeHandler))
            {
                yield return true;
            }

            // Virtualize

            IList<object> itemsToVirtualize = new List<object>(_visualMap.Count);

            foreach (var cachedItem in _visualMap.Keys)
            {
                if (!realizedItems.Contains(cachedItem))
                {
                    itemsToVirtualize.Add(cachedItem);
                }
            }

            // The keys are copied into a list first, because virtualizing removes entries from the
            // map that is being walked.
            itemEnumerator = itemsToVirtualize.GetEnumerator();

            QuantizedWorkHandler virtualizingHandler = (int virtualizationQuantum) =>
            {
                return VirtualizeItems(itemEnumerator, virtualizationQuantum);
            };

            while (SelfThrottlingWorker(ref _virtualizationQuantum, virtualizingHandler))
            {
                yield return true;
            }
        }

        /// <summary>
        /// Only items that end up with a visual count toward the quantum. With a quantum of 10 and
        /// three items for which the factory returns null, thirteen items are read from the source.
        /// </summary>
        private int RealizeItems(IEnumerator<object> itemsToRealize, HashSet<object> realizedItems, int maxItemsToRealize)
        {
            int itemsRealized = 0;

            while (itemsRealized < maxItemsToRealize && itemsToRealize.MoveNext())
            {
                object item = itemsToRealize.Current;

                Visual visual = RealizeItem(item);

                if (visual is not null)
                {
                    itemsRealized++;

                    realizedItems.Add(item);
                }
            }

            return itemsRealized;
        }

        /// <summary>
        /// An object already in the map keeps its existing visual, so repeated passes and
        /// duplicates from the provider create nothing new.
        /// </summary>
        private Visual RealizeItem(object item)
        {
            if (!_visualMap.TryGetValue(item, out Visual visual))
            {
                visual = VisualFactory.Realize(item);

                if (visual is null)
                {
                    return null;
                }

                // The factory must return a UIElement; the cast throws for any other Visual.
                var uiElement = (UIElement)visual;

                // With no canvas the comparison is null, not false, so nothing is added. The
                // Contains check keeps a visual from being added to the canvas twice.
                if (_itemsCanvas?.Children.Contains(uiElement) == false)
                {
                    _itemsCanvas.Children.Add(uiElement);
                }

                _visualMap.Add(item, visual);
                _itemsAdded++;
            }

            return visual;
        }

        /// <summary>
        /// Every item read counts toward the quantum, including items no longer in the map.
        /// </summary>
        private int VirtualizeItems(IEnumerator<object> itemsToVirtualize, int maxItemsToVirtualize)
        {
            int itemsVirtualized = 0;

            while (itemsVirtualized < maxItemsToVirtualize && itemsToVirtualize.MoveNext())
            {
                itemsVirtualized++;

                object item = itemsToVirtualize.Current;

                VirtualizeItem(item);
            }

            return itemsVirtualized;
        }

        private void VirtualizeItem(object item)
        {
            if (_visualMap.TryGetValue(item, out Visual visual))
            {
                _visualMap.Remove(item);

                // Only the map entry is removed here; the canvas is left to whatever the factory
                // does with the visual.
                VisualFactory.Virtualize(visual);

                _itemsRemoved++;
            }
        }

        /// <summary>
        /// Runs one batch and rescales the quantum to its measured speed. For example, 50 items in
        /// 4 ms give 50 × 10 / 4 = 125 for the next batch, while 12 items in 30 ms give 4, which is
        /// raised to the minimum of 10.
        /// </summary>
        private bool SelfThrottlingWorker(ref int quantum, QuantizedWorkHandler handler)
        {
            bool moreWork = true;

            int batchSize = quantum;

            _throttlingWorkerWatch.Restart();

            int processedItems = handler(batchSize);

            _throttlingWorkerWatch.Stop();

            long durationLocal = _throttlingWorkerWatch.ElapsedMilliseconds;

            // A batch under one millisecond measures as zero, and then the quantum is left
            // unchanged to avoid dividing by zero.
            if (processedItems > 0 && durationLocal > 0)
            {
                long nextQuantum = processedItems * IdealDurationMilliseconds / durationLocal;
                quantum = (int)Math.Max(MinimumQuantum, Math.Min(nextQuantum, int.MaxValue));
            }

            // A batch smaller than its quantum means the enumerator ran out.
            if (processedItems < batchSize)
            {
                moreWork = false;
            }

            return moreWork;
        }

        /// <summary>
        /// Runs every queued action, then raises RealizationCompleted only when the pass actually
        /// created or virtualized something.
        /// </summary>
        private void InvokeRealizationCompleted()
        {
            while (_realizationDelegates.Count > 0)
            {
                Action action = null;

                lock (_realizationDelegates)
                {
                    action = _realizationDelegates.Dequeue();
                }

                action();
            }

            if (_itemsAdded > 0 || _itemsRemoved > 0)
            {
                _itemsAdded = _itemsRemoved = 0;
                RealizationCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A high-priority object gets its visual at once, without a pass. That visual still counts
        /// toward the next RealizationCompleted; any other added object restarts the whole pass.
        /// </summary>
        private void HandleDataObjectAdded(object addedDataObject, bool highDisplayPriority)
        {
            if (highDisplayPriority)
            {
                RealizeItem(addedDataObject);
            }
            else
            {
                InvalidateReality();
            }            
        }

        /// <summary>
        /// Asks the factory first and falls back to the map. Either way the visual leaves the
        /// canvas and the map, and since _itemsRemoved is not counted here, a removal alone does
        /// not raise RealizationCompleted.
        /// </summary>
        private void HandleDataObjectRemoved(object removedDataObject)
        {
            // first try to remove item from visual factory.
            var visualToRemove = VisualFactory.RemoveCachedItem(removedDataObject);

            if (visualToRemove is not null)
            {
                _itemsCanvas?.Children.Remove((UIElement)visualToRemove);
                _visualMap.Remove(removedDataObject);
            }
            else if (_visualMap.TryGetValue(removedDataObject, out Visual visual))
            {
                _itemsCanvas?.Children.Remove((UIElement)visual);
                _visualMap.Remove(removedDataObject);
            }
        }

        /// <summary>
        /// Switching between all and visible objects changes which set a pass uses, so realization
        /// restarts.
        /// </summary>
        private static void HandleIsVirtualizingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as VirtualContainer)?.InvalidateReality();
        }
    }
}
