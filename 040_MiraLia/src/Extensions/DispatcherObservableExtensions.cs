using System.Reactive.Linq;
using System.Windows.Threading;

namespace MiraLia.Extensions;

internal static class DispatcherObservableExtensions
{
    /// <summary>
    /// Rx's own ObserveOnDispatcher is only in its windows10.0.19041 build: this observes on the dispatcher
    /// of the calling (UI) thread the same way.
    /// </summary>
    internal static IObservable<T> ObserveOnDispatcher<T>(this IObservable<T> source)
        => source.ObserveOn(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
}
