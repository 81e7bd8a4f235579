using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Studio.Reactive
{
	/// <summary>Studio-wide events: a view publishes a value, any other part observes the values of a type.</summary>
	public interface IEventService
	{
		void Publish<T>(T value);

		IObservable<T> Events<T>();
	}

	public sealed class EventService : IEventService, IDisposable
	{
		private readonly Subject<object> _events = new();

		public void Publish<T>(T value) => _events.OnNext(value);

		public IObservable<T> Events<T>() => _events.OfType<T>();

		public void Dispose() => _events.Dispose();
	}
}
