/*
 * Turns the events of one Avalonia Window into Rx IObservable sequences whose items are the
 * events' argument objects, so callers can combine window events with Rx operators instead of
 * attaching handlers by hand. Every property follows one pattern: reading it builds a new cold
 * observable with Observable.Create, and only a Subscribe call attaches a handler to the wrapped
 * window. Disposing that subscription detaches the same handler. The only shared state is the
 * window reference given to the constructor. No sequence calls OnCompleted or OnError, so a
 * subscription lasts until it is disposed, and events raised before Subscribe are not replayed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Input.TextInput;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;

namespace Avalonia.Controls
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly; it keeps no subscription state
    /// itself, since each subscription holds its handler inside its own closure.
    /// </summary>
    class RxWindowEvents
    {
        /// <summary>
        /// Read at each Subscribe rather than when a property is read; it is never reassigned after
        /// construction.
        /// </summary>
        private readonly Window _data;
        /// <summary>
        /// Takes the window without a null check, so a null argument only surfaces at the first
        /// Subscribe, where += on it throws a NullReferenceException out of Subscribe.
        /// </summary>
        public RxWindowEvents(Window data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Expression-bodied, so each read returns a fresh observable; two reads, or two Subscribe
        /// calls on one result, attach two separate handlers, and each event then reaches both
        /// observers. The subscribe lambda runs once per Subscribe, on the calling thread.
        /// </summary>
        public IObservable<AvaloniaPropertyChangedEventArgs> PropertyChanged =>
            Observable.Create<AvaloniaPropertyChangedEventArgs>(obs =>
            {
                // Holds the one delegate instance used both to add and to remove the handler;
                // because the removal lambda captures this same variable, -= removes exactly this
                // subscription's handler and leaves other subscribers' handlers attached.
                EventHandler<AvaloniaPropertyChangedEventArgs> sub = null;

                // The sender is dropped and only the argument object is forwarded; OnNext runs
                // synchronously inside the event raise, on whichever thread raises it, so observer
                // code finishes before the raise continues.
                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                // Attaching happens only now, so a property change made before Subscribe is never
                // delivered; for example, setting Title and then subscribing yields no item for
                // that change.
                _data.PropertyChanged += sub;

                // Disposable.Create runs its action on the first Dispose only, so disposing twice
                // removes the handler once; without any Dispose, the window keeps the delegate,
                // and through it the observer, reachable for as long as the window lives.
                return Disposable.Create(() =>
                {
                    _data.PropertyChanged -= sub;
                });
            });
        
        /// <summary>
        /// Yields items only for attachments that happen after Subscribe; an attachment that
        /// already took place produces nothing.
        /// </summary>
        public IObservable<LogicalTreeAttachmentEventArgs> AttachedToLogicalTree =>
            Observable.Create<LogicalTreeAttachmentEventArgs>(obs =>
            {
                EventHandler<LogicalTreeAttachmentEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.AttachedToLogicalTree += sub;

                return Disposable.Create(() =>
                {
                    _data.AttachedToLogicalTree -= sub;
                });
            });
        
        /// <summary>
        /// Separate from AttachedToLogicalTree, so a caller wanting both must subscribe to each and
        /// dispose each subscription on its own.
        /// </summary>
        public IObservable<LogicalTreeAttachmentEventArgs> DetachedFromLogicalTree =>
            Observable.Create<LogicalTreeAttachmentEventArgs>(obs =>
            {
                EventHandler<LogicalTreeAttachmentEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.DetachedFromLogicalTree += sub;

                return Disposable.Create(() =>
                {
                    _data.DetachedFromLogicalTree -= sub;
                });
            });
        
        /// <summary>
        /// The event uses the non-generic EventHandler, so the item's static type is the base
        /// EventArgs and exposes no data about the new context.
        /// </summary>
        public IObservable<EventArgs> DataContextChanged =>
            Observable.Create<EventArgs>(obs =>
            {
                // Declared as plain EventHandler to match the event's delegate type exactly; an
                // EventHandler<EventArgs> variable would not compile in the += below.
                EventHandler sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.DataContextChanged += sub;

                return Disposable.Create(() =>
                {
                    _data.DataContextChanged -= sub;
                });
            });
        
        /// <summary>
        /// Never completes on its own; a caller wanting only the first item can apply Take(1),
        /// whose completion disposes the subscription and so runs the -= below.
        /// </summary>
        public IObservable<EventArgs> Initialized =>
            Observable.Create<EventArgs>(obs =>
            {
                EventHandler sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.Initialized += sub;

                return Disposable.Create(() =>
                {
                    _data.Initialized -= sub;
                });
            });
        
        /// <summary>
        /// Forwards the same ResourcesChangedEventArgs instance the window raised, with no
        /// filtering of repeated raises.
        /// </summary>
        public IObservable<ResourcesChangedEventArgs> ResourcesChanged =>
            Observable.Create<ResourcesChangedEventArgs>(obs =>
            {
                EventHandler<ResourcesChangedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.ResourcesChanged += sub;

                return Disposable.Create(() =>
                {
                    _data.ResourcesChanged -= sub;
                });
            });
        
        /// <summary>
        /// Non-generic event widened to IObservable&lt;EventArgs&gt;; the item exposes no theme
        /// value, so observers must read it from the window.
        /// </summary>
        public IObservable<EventArgs> ActualThemeVariantChanged =>
            Observable.Create<EventArgs>(obs =>
            {
                EventHandler sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.ActualThemeVariantChanged += sub;

                return Disposable.Create(() =>
                {
                    _data.ActualThemeVariantChanged -= sub;
                });
            });
        
        /// <summary>
        /// The same cold pattern holds: reading this property attaches nothing, and a handler
        /// exists only between Subscribe and Dispose.
        /// </summary>
        public IObservable<VisualTreeAttachmentEventArgs> AttachedToVisualTree =>
            Observable.Create<VisualTreeAttachmentEventArgs>(obs =>
            {
                EventHandler<VisualTreeAttachmentEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.AttachedToVisualTree += sub;

                return Disposable.Create(() =>
                {
                    _data.AttachedToVisualTree -= sub;
                });
            });
        
        /// <summary>
        /// Merged with AttachedToVisualTree, both streams interleave in raise order, because each
        /// forwards synchronously from its own handler.
        /// </summary>
        public IObservable<VisualTreeAttachmentEventArgs> DetachedFromVisualTree =>
            Observable.Create<VisualTreeAttachmentEventArgs>(obs =>
            {
                EventHandler<VisualTreeAttachmentEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.DetachedFromVisualTree += sub;

                return Disposable.Create(() =>
                {
                    _data.DetachedFromVisualTree -= sub;
                });
            });
        
        /// <summary>
        /// No throttling or deduplication happens here; a caller wanting fewer items must add an
        /// operator such as Throttle or DistinctUntilChanged.
        /// </summary>
        public IObservable<EffectiveViewportChangedEventArgs> EffectiveViewportChanged =>
            Observable.Create<EffectiveViewportChangedEventArgs>(obs =>
            {
                EventHandler<EffectiveViewportChangedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.EffectiveViewportChanged += sub;

                return Disposable.Create(() =>
                {
                    _data.EffectiveViewportChanged -= sub;
                });
            });
        
        /// <summary>
        /// Every item is a bare EventArgs, so the sequence serves as a signal that the event fired
        /// rather than as data.
        /// </summary>
        public IObservable<EventArgs> LayoutUpdated =>
            Observable.Create<EventArgs>(obs =>
            {
                EventHandler sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.LayoutUpdated += sub;

                return Disposable.Create(() =>
                {
                    _data.LayoutUpdated -= sub;
                });
            });
        
        /// <summary>
        /// The item type GotFocusEventArgs differs from LostFocus's RoutedEventArgs because each
        /// property mirrors its event's own argument type.
        /// </summary>
        public IObservable<GotFocusEventArgs> GotFocus =>
            Observable.Create<GotFocusEventArgs>(obs =>
            {
                EventHandler<GotFocusEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.GotFocus += sub;

                return Disposable.Create(() =>
                {
                    _data.GotFocus -= sub;
                });
            });
        
        /// <summary>
        /// Because OnNext runs inside the handler, an observer that sets Handled does so before the
        /// handler returns; after ObserveOn, observer code runs only after the raise has finished.
        /// </summary>
        public IObservable<RoutedEventArgs> LostFocus =>
            Observable.Create<RoutedEventArgs>(obs =>
            {
                EventHandler<RoutedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.LostFocus += sub;

                return Disposable.Create(() =>
                {
                    _data.LostFocus -= sub;
                });
            });
        
        /// <summary>
        /// A subscription to KeyDown alone never sees key releases; those come only through KeyUp.
        /// </summary>
        public IObservable<KeyEventArgs> KeyDown =>
            Observable.Create<KeyEventArgs>(obs =>
            {
                EventHandler<KeyEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.KeyDown += sub;

                return Disposable.Create(() =>
                {
                    _data.KeyDown -= sub;
                });
            });
        
        /// <summary>
        /// One handler is added per Subscribe, so three subscribers mean three handlers on KeyUp,
        /// each removed only by its own subscription's Dispose.
        /// </summary>
        public IObservable<KeyEventArgs> KeyUp =>
            Observable.Create<KeyEventArgs>(obs =>
            {
                EventHandler<KeyEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.KeyUp += sub;

                return Disposable.Create(() =>
                {
                    _data.KeyUp -= sub;
                });
            });
        
        /// <summary>
        /// Each raise becomes one item; nothing here buffers or joins consecutive text inputs.
        /// </summary>
        public IObservable<TextInputEventArgs> TextInput =>
            Observable.Create<TextInputEventArgs>(obs =>
            {
                EventHandler<TextInputEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.TextInput += sub;

                return Disposable.Create(() =>
                {
                    _data.TextInput -= sub;
                });
            });
        
        /// <summary>
        /// An observer that answers the request by writing into the args must write synchronously,
        /// before any ObserveOn, for the write to land during this raise.
        /// </summary>
        public IObservable<TextInputMethodClientRequestedEventArgs> TextInputMethodClientRequested =>
            Observable.Create<TextInputMethodClientRequestedEventArgs>(obs =>
            {
                EventHandler<TextInputMethodClientRequestedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.TextInputMethodClientRequested += sub;

                return Disposable.Create(() =>
                {
                    _data.TextInputMethodClientRequested -= sub;
                });
            });
        
        /// <summary>
        /// PointerEntered, PointerExited and PointerMoved all yield PointerEventArgs, so after a
        /// Merge the item alone does not say which event produced it; callers can tag each stream
        /// first with Select.
        /// </summary>
        public IObservable<PointerEventArgs> PointerEntered =>
            Observable.Create<PointerEventArgs>(obs =>
            {
                EventHandler<PointerEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.PointerEntered += sub;

                return Disposable.Create(() =>
                {
                    _data.PointerEntered -= sub;
                });
            });
        
        /// <summary>
        /// Nothing pairs exit items with PointerEntered items; matching enters to exits is left to
        /// the caller.
        /// </summary>
        public IObservable<PointerEventArgs> PointerExited =>
            Observable.Create<PointerEventArgs>(obs =>
            {
                EventHandler<PointerEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.PointerExited += sub;

                return Disposable.Create(() =>
                {
                    _data.PointerExited -= sub;
                });
            });
        
        /// <summary>
        /// One item per raise with no sampling, so a slow observer delays the window's own event
        /// raise, since OnNext runs inside the handler.
        /// </summary>
        public IObservable<PointerEventArgs> PointerMoved =>
            Observable.Create<PointerEventArgs>(obs =>
            {
                EventHandler<PointerEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.PointerMoved += sub;

                return Disposable.Create(() =>
                {
                    _data.PointerMoved -= sub;
                });
            });
        
        /// <summary>
        /// Passes the very argument instance the window raised, so an observer holding it sees that
        /// same object later.
        /// </summary>
        public IObservable<PointerPressedEventArgs> PointerPressed =>
            Observable.Create<PointerPressedEventArgs>(obs =>
            {
                EventHandler<PointerPressedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.PointerPressed += sub;

                return Disposable.Create(() =>
                {
                    _data.PointerPressed -= sub;
                });
            });
        
        /// <summary>
        /// This handler has no try/catch around OnNext, so it does not swallow an exception thrown
        /// by observer code.
        /// </summary>
        public IObservable<PointerReleasedEventArgs> PointerReleased =>
            Observable.Create<PointerReleasedEventArgs>(obs =>
            {
                EventHandler<PointerReleasedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.PointerReleased += sub;

                return Disposable.Create(() =>
                {
                    _data.PointerReleased -= sub;
                });
            });
        
        /// <summary>
        /// The sequence stays live after each item, so one subscription can receive many capture
        /// losses.
        /// </summary>
        public IObservable<PointerCaptureLostEventArgs> PointerCaptureLost =>
            Observable.Create<PointerCaptureLostEventArgs>(obs =>
            {
                EventHandler<PointerCaptureLostEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.PointerCaptureLost += sub;

                return Disposable.Create(() =>
                {
                    _data.PointerCaptureLost -= sub;
                });
            });
        
        /// <summary>
        /// Forwards each PointerWheelEventArgs as raised; accumulating deltas across items, for
        /// example with Scan, is up to the caller.
        /// </summary>
        public IObservable<PointerWheelEventArgs> PointerWheelChanged =>
            Observable.Create<PointerWheelEventArgs>(obs =>
            {
                EventHandler<PointerWheelEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.PointerWheelChanged += sub;

                return Disposable.Create(() =>
                {
                    _data.PointerWheelChanged -= sub;
                });
            });
        
        /// <summary>
        /// Tapped and DoubleTapped share TappedEventArgs, so which gesture happened is known only
        /// from the property subscribed to.
        /// </summary>
        public IObservable<TappedEventArgs> Tapped =>
            Observable.Create<TappedEventArgs>(obs =>
            {
                EventHandler<TappedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.Tapped += sub;

                return Disposable.Create(() =>
                {
                    _data.Tapped -= sub;
                });
            });
        
        /// <summary>
        /// The handler type EventHandler&lt;HoldingRoutedEventArgs&gt; must match the Holding
        /// event's delegate type; a mismatch would fail to compile at the += line.
        /// </summary>
        public IObservable<HoldingRoutedEventArgs> Holding =>
            Observable.Create<HoldingRoutedEventArgs>(obs =>
            {
                EventHandler<HoldingRoutedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.Holding += sub;

                return Disposable.Create(() =>
                {
                    _data.Holding -= sub;
                });
            });
        
        /// <summary>
        /// Separate from Tapped; with both subscribed, each observer runs during its own event's
        /// raise, in the order the window raises them.
        /// </summary>
        public IObservable<TappedEventArgs> DoubleTapped =>
            Observable.Create<TappedEventArgs>(obs =>
            {
                EventHandler<TappedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.DoubleTapped += sub;

                return Disposable.Create(() =>
                {
                    _data.DoubleTapped -= sub;
                });
            });
        
        /// <summary>
        /// The args reach the observer during the raise, so any marking of them must happen
        /// synchronously to affect this raise.
        /// </summary>
        public IObservable<ContextRequestedEventArgs> ContextRequested =>
            Observable.Create<ContextRequestedEventArgs>(obs =>
            {
                EventHandler<ContextRequestedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.ContextRequested += sub;

                return Disposable.Create(() =>
                {
                    _data.ContextRequested -= sub;
                });
            });
        
        /// <summary>
        /// Subscribe before the window loads; a late subscriber receives nothing for a load that
        /// already happened.
        /// </summary>
        public IObservable<RoutedEventArgs> Loaded =>
            Observable.Create<RoutedEventArgs>(obs =>
            {
                EventHandler<RoutedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.Loaded += sub;

                return Disposable.Create(() =>
                {
                    _data.Loaded -= sub;
                });
            });
        
        /// <summary>
        /// Disposing the Loaded subscription leaves this one attached; every property's
        /// subscriptions are detached only through their own IDisposable.
        /// </summary>
        public IObservable<RoutedEventArgs> Unloaded =>
            Observable.Create<RoutedEventArgs>(obs =>
            {
                EventHandler<RoutedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.Unloaded += sub;

                return Disposable.Create(() =>
                {
                    _data.Unloaded -= sub;
                });
            });
        
        /// <summary>
        /// Yields SizeChangedEventArgs, while Resized yields WindowResizedEventArgs; the two are
        /// independent subscriptions on different events.
        /// </summary>
        public IObservable<SizeChangedEventArgs> SizeChanged =>
            Observable.Create<SizeChangedEventArgs>(obs =>
            {
                EventHandler<SizeChangedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.SizeChanged += sub;

                return Disposable.Create(() =>
                {
                    _data.SizeChanged -= sub;
                });
            });
        
        /// <summary>
        /// Forwards the TemplateAppliedEventArgs instance unchanged; items arrive only for raises
        /// after Subscribe.
        /// </summary>
        public IObservable<TemplateAppliedEventArgs> TemplateApplied =>
            Observable.Create<TemplateAppliedEventArgs>(obs =>
            {
                EventHandler<TemplateAppliedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.TemplateApplied += sub;

                return Disposable.Create(() =>
                {
                    _data.TemplateApplied -= sub;
                });
            });
        
        /// <summary>
        /// Opened and Closed are plain events widened to EventArgs; for example Opened.Select(_
        /// =&gt; true).Merge(Closed.Select(_ =&gt; false)) gives a stream of open/closed flags.
        /// </summary>
        public IObservable<EventArgs> Opened =>
            Observable.Create<EventArgs>(obs =>
            {
                EventHandler sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.Opened += sub;

                return Disposable.Create(() =>
                {
                    _data.Opened -= sub;
                });
            });
        
        /// <summary>
        /// Closed does not complete this or any other sequence here; handlers stay attached until
        /// disposed, which a caller can arrange with TakeUntil(Closed).
        /// </summary>
        public IObservable<EventArgs> Closed =>
            Observable.Create<EventArgs>(obs =>
            {
                EventHandler sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.Closed += sub;

                return Disposable.Create(() =>
                {
                    _data.Closed -= sub;
                });
            });
        
        /// <summary>
        /// Non-generic event; the item exposes no scaling value, which must be read from the
        /// window.
        /// </summary>
        public IObservable<EventArgs> ScalingChanged =>
            Observable.Create<EventArgs>(obs =>
            {
                EventHandler sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.ScalingChanged += sub;

                return Disposable.Create(() =>
                {
                    _data.ScalingChanged -= sub;
                });
            });
        
        /// <summary>
        /// Forwards the RoutedEventArgs during the raise, so setting Handled must happen
        /// synchronously to take effect in it.
        /// </summary>
        public IObservable<RoutedEventArgs> BackRequested =>
            Observable.Create<RoutedEventArgs>(obs =>
            {
                EventHandler<RoutedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.BackRequested += sub;

                return Disposable.Create(() =>
                {
                    _data.BackRequested -= sub;
                });
            });
        
        /// <summary>
        /// Activated and Deactivated are separate observables; tracking whether the window is
        /// active means merging both streams.
        /// </summary>
        public IObservable<EventArgs> Activated =>
            Observable.Create<EventArgs>(obs =>
            {
                EventHandler sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.Activated += sub;

                return Disposable.Create(() =>
                {
                    _data.Activated -= sub;
                });
            });
        
        /// <summary>
        /// Same pattern as Activated; each subscription is detached only by its own Dispose.
        /// </summary>
        public IObservable<EventArgs> Deactivated =>
            Observable.Create<EventArgs>(obs =>
            {
                EventHandler sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.Deactivated += sub;

                return Disposable.Create(() =>
                {
                    _data.Deactivated -= sub;
                });
            });
        
        /// <summary>
        /// Each PixelPointEventArgs is forwarded as raised; intermediate positions are not dropped
        /// or coalesced here.
        /// </summary>
        public IObservable<PixelPointEventArgs> PositionChanged =>
            Observable.Create<PixelPointEventArgs>(obs =>
            {
                EventHandler<PixelPointEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.PositionChanged += sub;

                return Disposable.Create(() =>
                {
                    _data.PositionChanged -= sub;
                });
            });
        
        /// <summary>
        /// Forwards WindowResizedEventArgs unchanged; like SizeChanged, it has no built-in
        /// throttling.
        /// </summary>
        public IObservable<WindowResizedEventArgs> Resized =>
            Observable.Create<WindowResizedEventArgs>(obs =>
            {
                EventHandler<WindowResizedEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.Resized += sub;

                return Disposable.Create(() =>
                {
                    _data.Resized -= sub;
                });
            });
        
        /// <summary>
        /// WindowClosingEventArgs reaches the observer inside the Closing raise, so setting Cancel
        /// there happens before the handler returns; after ObserveOn or a delay, a Cancel write
        /// comes after this raise has already returned.
        /// </summary>
        public IObservable<WindowClosingEventArgs> Closing =>
            Observable.Create<WindowClosingEventArgs>(obs =>
            {
                EventHandler<WindowClosingEventArgs> sub = null;

                sub = (sender, e) =>
                {
                    obs.OnNext(e);
                };

                _data.Closing += sub;

                return Disposable.Create(() =>
                {
                    _data.Closing -= sub;
                });
            });
    }
}
