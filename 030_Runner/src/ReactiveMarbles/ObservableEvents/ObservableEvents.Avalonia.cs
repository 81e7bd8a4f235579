// Completes the checked-in ReactiveMarbles.ObservableEvents generator output (the generator package is not served):
// the two types its Events() overloads return and the Grid overload. Only the event the Runner observes is generated.
using System;
using System.Reactive.Linq;

namespace ReactiveMarbles.ObservableEvents
{
    /// <summary>Returned by Events() for hosts that have no generated events.</summary>
    internal readonly struct NullEvents
    {
    }

    internal static class ObservableGeneratorAvaloniaExtensions
    {
        /// <summary>
        /// The generator emits one overload per control type; without it a Grid would bind to the generic
        /// Events&lt;T&gt; overload (an exact match) instead of the InputElement one.
        /// </summary>
        public static Avalonia.Input.RxInputElementEvents Events(this Avalonia.Controls.Grid item) => new(item);
    }
}

namespace Avalonia.Input
{
    /// <summary>Observable wrappers for the events of an <see cref="InputElement"/>.</summary>
    internal class RxInputElementEvents
    {
        private readonly InputElement _data;

        public RxInputElementEvents(InputElement data) => _data = data;

        public IObservable<PointerPressedEventArgs> PointerPressed =>
            Observable.FromEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs>(
                h => (_, e) => h(e),
                x => _data.PointerPressed += x,
                x => _data.PointerPressed -= x);
    }
}
