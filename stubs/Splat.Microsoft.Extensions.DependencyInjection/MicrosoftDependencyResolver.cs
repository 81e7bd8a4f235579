// Stands for Splat.Microsoft.Extensions.DependencyInjection (package not served): a Splat resolver over
// Microsoft.Extensions.DependencyInjection. Registrations go into the IServiceCollection until the provider is built;
// after UseMicrosoftDependencyResolver(IServiceProvider) services resolve from the built provider.
using Microsoft.Extensions.DependencyInjection;

namespace Splat.Microsoft.Extensions.DependencyInjection;

public class MicrosoftDependencyResolver : IDependencyResolver
{
    private readonly IServiceCollection? _services;
    private IServiceProvider? _provider;
    private bool _isBuilt;

    public MicrosoftDependencyResolver(IServiceCollection services) => _services = services;

    public MicrosoftDependencyResolver(IServiceProvider provider) => UpdateContainer(provider);

    /// <summary>Switches to the built provider; from then on registrations are refused.</summary>
    public void UpdateContainer(IServiceProvider provider)
    {
        _provider = provider;
        _isBuilt = true;
    }

    // Before the container is built, a look-up builds a provider from the registrations made so far.
    private IServiceProvider Provider => _isBuilt ? _provider! : _provider ??= _services!.BuildServiceProvider();

    public object? GetService(Type? serviceType) => GetService(serviceType, null);

    public object? GetService(Type? serviceType, string? contract)
    {
        serviceType ??= typeof(NullServiceType);
        return contract is null
            ? Provider.GetService(serviceType)
            : (Provider as IKeyedServiceProvider)?.GetKeyedService(serviceType, contract);
    }

    public T? GetService<T>() => (T?)GetService(typeof(T));

    public T? GetService<T>(string? contract) => (T?)GetService(typeof(T), contract);

    public IEnumerable<object> GetServices(Type? serviceType) => GetServices(serviceType, null);

    public IEnumerable<object> GetServices(Type? serviceType, string? contract)
    {
        var enumerable = typeof(IEnumerable<>).MakeGenericType(serviceType ?? typeof(NullServiceType));
        var all = contract is null
            ? Provider.GetService(enumerable)
            : (Provider as IKeyedServiceProvider)?.GetKeyedService(enumerable, contract);
        return all is IEnumerable<object> items ? items.Where(x => x is not null).ToArray() : Array.Empty<object>();
    }

    public IEnumerable<T> GetServices<T>() => GetServices(typeof(T)).Cast<T>();

    public IEnumerable<T> GetServices<T>(string? contract) => GetServices(typeof(T), contract).Cast<T>();

    public bool HasRegistration(Type? serviceType) => HasRegistration(serviceType, null);

    public bool HasRegistration(Type? serviceType, string? contract)
    {
        serviceType ??= typeof(NullServiceType);
        if (!_isBuilt)
            return _services!.Any(d => d.ServiceType == serviceType && Equals(d.ServiceKey, contract));
        return contract is null
            ? Provider.GetService<IServiceProviderIsService>()?.IsService(serviceType) == true
            : Provider.GetService<IServiceProviderIsKeyedService>()?.IsKeyedService(serviceType, contract) == true;
    }

    public bool HasRegistration<T>() => HasRegistration(typeof(T));

    public bool HasRegistration<T>(string? contract) => HasRegistration(typeof(T), contract);

    public void Register(Func<object?> factory, Type? serviceType) => Register(factory, serviceType, null);

    public void Register(Func<object?> factory, Type? serviceType, string? contract)
    {
        CheckNotBuilt();
        serviceType ??= typeof(NullServiceType);
        _services!.Add(contract is null
            ? new ServiceDescriptor(serviceType, _ => factory()!, ServiceLifetime.Transient)
            : new ServiceDescriptor(serviceType, contract, (_, _) => factory()!, ServiceLifetime.Transient));
        _provider = null;
    }

    public void Register<T>(Func<T?> factory) => Register(() => factory(), typeof(T));

    public void Register<T>(Func<T?> factory, string? contract) => Register(() => factory(), typeof(T), contract);

    public void Register<TService, TImplementation>() where TService : class where TImplementation : class, TService, new()
        => Register(() => new TImplementation(), typeof(TService));

    public void Register<TService, TImplementation>(string? contract) where TService : class where TImplementation : class, TService, new()
        => Register(() => new TImplementation(), typeof(TService), contract);

    public void RegisterConstant<T>(T? value) where T : class => Register(() => value, typeof(T));

    public void RegisterConstant<T>(T? value, string? contract) where T : class => Register(() => value, typeof(T), contract);

    public void RegisterLazySingleton<T>(Func<T?> factory) where T : class => RegisterLazySingleton(factory, null);

    public void RegisterLazySingleton<T>(Func<T?> factory, string? contract) where T : class
    {
        var lazy = new Lazy<T?>(factory);
        Register(() => lazy.Value, typeof(T), contract);
    }

    public void UnregisterCurrent(Type? serviceType) => UnregisterCurrent(serviceType, null);

    public void UnregisterCurrent(Type? serviceType, string? contract)
    {
        CheckNotBuilt();
        var last = _services!.LastOrDefault(d => d.ServiceType == (serviceType ?? typeof(NullServiceType)) && Equals(d.ServiceKey, contract));
        if (last is not null)
            _services!.Remove(last);
        _provider = null;
    }

    public void UnregisterCurrent<T>() => UnregisterCurrent(typeof(T));

    public void UnregisterCurrent<T>(string? contract) => UnregisterCurrent(typeof(T), contract);

    public void UnregisterAll(Type? serviceType) => UnregisterAll(serviceType, null);

    public void UnregisterAll(Type? serviceType, string? contract)
    {
        CheckNotBuilt();
        foreach (var d in _services!.Where(d => d.ServiceType == (serviceType ?? typeof(NullServiceType)) && Equals(d.ServiceKey, contract)).ToList())
            _services!.Remove(d);
        _provider = null;
    }

    public void UnregisterAll<T>() => UnregisterAll(typeof(T));

    public void UnregisterAll<T>(string? contract) => UnregisterAll(typeof(T), contract);

    public IDisposable ServiceRegistrationCallback(Type serviceType, Action<IDisposable> callback) => throw new NotImplementedException();

    public IDisposable ServiceRegistrationCallback(Type serviceType, string? contract, Action<IDisposable> callback) => throw new NotImplementedException();

    public IDisposable ServiceRegistrationCallback<T>(Action<IDisposable> callback) => throw new NotImplementedException();

    public IDisposable ServiceRegistrationCallback<T>(string? contract, Action<IDisposable> callback) => throw new NotImplementedException();

    public void Dispose() => (_provider as IDisposable)?.Dispose();

    private void CheckNotBuilt()
    {
        if (_isBuilt)
            throw new InvalidOperationException("The Microsoft DI container is already built; register services before building it.");
    }
}
