using System.Windows.Threading;

namespace System.Reactive.Linq
{
	/// <summary>
	/// ObserveOnDispatcher as System.Reactive declares it for windows10 targets only (this part targets plain
	/// net10.0-windows): notifications are delivered on the dispatcher of the thread that makes the call.
	/// </summary>
	public static class DispatcherObservable
	{
		public static IObservable<TSource> ObserveOnDispatcher<TSource>(this IObservable<TSource> source) =>
			source.ObserveOn(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
	}
}
