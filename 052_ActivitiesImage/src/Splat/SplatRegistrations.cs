using System;
using System.Threading;

namespace Splat
{
    /// <summary>
    /// This class exists to isolate the dependency on the Splat library to a
    /// single place.
    /// </summary>
    internal static class SplatRegistrations
    {
        /// <summary>
        /// Register a service into the application services.
        /// </summary>
        /// <typeparam name="TInterface">The contract of the service.</typeparam>
        /// <typeparam name="TConcrete">The concrete class which implements the service.</typeparam>
        public static void Register<TInterface, TConcrete>()
        {
        }

        /// <summary>
        /// Register a serice into the application services as a singleton.
        /// </summary>
        /// <typeparam name="TInterface">The interface that the services will combine with.</typeparam>
        /// <typeparam name="TConcrete">The concrete type of the service to instance and cache.</typeparam>
        public static void RegisterLazySingleton<TInterface, TConcrete>()
        {
        }

        /// <summary>
        /// Register a service into the application services as a singleton.
        /// </summary>
        /// <param name="mode">Thread-safety mode used to initialize the singleton.</param>
        /// <typeparam name="TInterface">The interface that the services will combine with.</typeparam>
        /// <typeparam name="TConcrete">The concrete type of the service to instance and cache.</typeparam>
        public static void RegisterLazySingleton<TInterface, TConcrete>(LazyThreadSafetyMode mode)
        {
        }

        /// <summary>
        /// Register a service into the application services.
        /// </summary>
        /// <typeparam name="TInterface">The contract of the service.</typeparam>
        /// <typeparam name="TConcrete">The concrete class which implements the service.</typeparam>
        /// <param name="contract">The service identification key.</param>
        public static void Register<TInterface, TConcrete>(string contract)
        {
        }

        /// <summary>
        /// Register a serice into the application services as a singleton.
        /// </summary>
        /// <param name="contract">The service identification key.</param>
        /// <typeparam name="TInterface">The interface that the services will combine with.</typeparam>
        /// <typeparam name="TConcrete">The concrete type of the service to registered and cached.</typeparam>
        public static void RegisterLazySingleton<TInterface, TConcrete>(string contract)
        {
        }

        /// <summary>
        /// Register a service into the application services as a singleton.
        /// </summary>
        /// <param name="contract">The service identification key.</param>
        /// <param name="mode">Thread-safety mode used to initialize the singleton.</param>
        /// <typeparam name="TInterface">The interface that the services will combine with.</typeparam>
        /// <typeparam name="TConcrete">The concrete type of the service to instance and cache.</typeparam>
        public static void RegisterLazySingleton<TInterface, TConcrete>(string contract, LazyThreadSafetyMode mode)
        {
        }

        /// <summary>
        /// Register a service into the application services.
        /// </summary>
        /// <typeparam name="T">The service type.</typeparam>
        public static void Register<T>()
        {
        }

        /// <summary>
        /// Register a service into the application services.
        /// </summary>
        /// <typeparam name="T">The service type.</typeparam>
        /// <param name="contract">The service identification key.</param>
        public static void Register<T>(string contract)
        {
        }

        /// <summary>
        /// Register a service into the application services as a singleton.
        /// </summary>
        /// <typeparam name="T">The service type.</typeparam>
        public static void RegisterLazySingleton<T>()
        {
        }

        /// <summary>
        /// Register a service into the application services as a singleton.
        /// </summary>
        /// <typeparam name="T">The service type.</typeparam>
        /// <param name="contract">The service identification key.</param>
        public static void RegisterLazySingleton<T>(string contract)
        {
        }

        /// <summary>
        /// Registers an object as a singleton for a given interface.
        /// </summary>
        /// <typeparam name="T">The service type.</typeparam>
        /// <param name="instance">The serice instance.</param>
        public static void RegisterConstant<T>(T instance)
        {
            // Only RegisterConstant and SetupIOC pass their work on to Splat; every Register and
            // RegisterLazySingleton overload above has an empty body and registers nothing, so a
            // service named only there cannot be resolved at run time.
            DependencyResolverMixins.RegisterConstant(Locator.CurrentMutable, instance, null);
        }

        /// <summary>
        /// Registers an object as a singleton for a given interface.
        /// </summary>
        /// <typeparam name="T">The service type.</typeparam>
        /// <param name="instance">The serice instance.</param>
        /// <param name="contract">The service identification key.</param>
        public static void RegisterConstant<T>(T instance, string contract)
        {
            // Goes into the same mutable locator as the overload without a contract, keyed by the
            // contract string, so a later lookup has to give the same contract to get this
            // instance.
            DependencyResolverMixins.RegisterConstant(Locator.CurrentMutable, instance, contract);
        }

        /// <summary>
        /// Setup the Inversion of Control container and populates it with
        /// services from the Splat library that has been registered explicitly.
        /// </summary>
        public static void SetupIOC()
        {
            // Uses whatever locator Splat holds at the moment of the call; a resolver swapped in
            // afterwards is not populated by this call.
            SetupIOCInternal(Locator.GetLocator());
        }

        /// <summary>
        /// Setup the Inversion of Control container and populates it with
        /// services from the Splat library.
        /// </summary>
        /// <param name="resolver">The resolver instance to use for registration.</param>
        public static void SetupIOC(Splat.IDependencyResolver resolver)
        {
            // The caller picks the resolver, which lets a separate or test container be filled
            // instead of the global one.
            SetupIOCInternal(resolver);
        }

        /// <summary>
        /// Setup the Inversion of Control container and populates it with
        /// services from the Splat library.
        /// </summary>
        /// <param name="resolver">The resolver instance to use for registration.</param>
        private static void SetupIOCInternal(Splat.IDependencyResolver resolver)
        {
        }
    }

    /// <summary>
    /// DI Injection marking attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal class DependencyInjectionPropertyAttribute : Attribute { }

    /// <summary>
    /// DI Injection marking attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    internal class DependencyInjectionConstructorAttribute : Attribute { }
}
