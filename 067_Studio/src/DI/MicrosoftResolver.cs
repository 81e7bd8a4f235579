using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Splat;

namespace Studio.DI
{
	/// <summary>
	/// Splat's locator over App's service collection. The collection is built into one provider on the first
	/// look-up, so its singletons stay single; registrations made through Splat (ReactiveUI's own, App.RegisterSplat,
	/// later plug-in registrations) go to a Splat resolver laid over it, which is asked first.
	/// </summary>
	public sealed class MicrosoftResolver : IDependencyResolver
	{
		private readonly IServiceCollection _services;
		private readonly ModernDependencyResolver _overlay = new();
		private readonly object _gate = new();
		private ServiceProvider _provider;

		public MicrosoftResolver(IServiceCollection services) => _services = services;

		private ServiceProvider Provider
		{
			get
			{
				lock (_gate)
					return _provider ??= _services.BuildServiceProvider();
			}
		}

		public object GetService(Type serviceType, string contract = null)
		{
			if (_overlay.HasRegistration(serviceType, contract))
				return _overlay.GetService(serviceType, contract);

			serviceType ??= typeof(NullServiceType);
			return contract is null
				? Provider.GetService(serviceType)
				: Provider.GetKeyedService(serviceType, contract);
		}

		public IEnumerable<object> GetServices(Type serviceType, string contract = null)
		{
			var enumerable = typeof(IEnumerable<>).MakeGenericType(serviceType ?? typeof(NullServiceType));
			var fromProvider = (contract is null ? Provider.GetService(enumerable) : Provider.GetKeyedService(enumerable, contract)) as IEnumerable<object>;
			return (fromProvider ?? Enumerable.Empty<object>()).Concat(_overlay.GetServices(serviceType, contract)).ToArray();
		}

		public bool HasRegistration(Type serviceType, string contract = null) =>
			_overlay.HasRegistration(serviceType, contract)
			|| _services.Any(d => d.ServiceType == (serviceType ?? typeof(NullServiceType)) && Equals(d.ServiceKey, contract));

		public void Register(Func<object> factory, Type serviceType, string contract = null) => _overlay.Register(factory, serviceType, contract);

		public void UnregisterCurrent(Type serviceType, string contract = null) => _overlay.UnregisterCurrent(serviceType, contract);

		public void UnregisterAll(Type serviceType, string contract = null) => _overlay.UnregisterAll(serviceType, contract);

		public IDisposable ServiceRegistrationCallback(Type serviceType, string contract, Action<IDisposable> callback) =>
			_overlay.ServiceRegistrationCallback(serviceType, contract, callback);

		public void Dispose()
		{
			_overlay.Dispose();
			_provider?.Dispose();
		}
	}
}
