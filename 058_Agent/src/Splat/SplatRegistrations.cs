namespace Splat
{
    using System;
    using System.Threading;

    /// <summary>
    /// Configuration class to allow the auto-registration of classes and views.
    /// </summary>
    internal static class SplatRegistrations
    {
        /// <summary>
        /// These bodies are empty, so calling any Register or RegisterLazySingleton overload here
        /// registers nothing with the locator.
        /// </summary>
        public static void Register<TInterface, TConcrete>()
        {
        }

        public static void Register<TInterface, TConcrete>(string contract)
        {
        }

        public static void RegisterLazySingleton<TInterface, TConcrete>()
        {
        }

        public static void RegisterLazySingleton<TInterface, TConcrete>(LazyThreadSafetyMode mode)
        {
        }

        public static void RegisterLazySingleton<TInterface, TConcrete>(string contract)
        {
        }

        public static void RegisterLazySingleton<TInterface, TConcrete>(string contract, LazyThreadSafetyMode mode)
        {
        }

        public static void Register<T>()
        {
        }

        public static void Register<T>(string contract)
        {
        }

        public static void RegisterLazySingleton<T>()
        {
        }

        public static void RegisterLazySingleton<T>(string contract)
        {
        }

        /// <summary>
        /// Registers a specific instance as a type.
        /// </summary>
        /// <typeparam name="T">The type to register with.</typeparam>
        /// <param name="instance">The instance to register as.</param>
        public static void RegisterConstant<T>(T instance) =>
            Locator.CurrentMutable.RegisterConstant<T>(instance);

        /// <summary>
        /// Registers a specific instance as a type.
        /// </summary>
        /// <typeparam name="T">The type to register with.</typeparam>
        /// <param name="instance">The instance to register as.</param>
        /// <param name="contract">The contract.</param>
        public static void RegisterConstant<T>(T instance, string contract) =>
            Locator.CurrentMutable.RegisterConstant<T>(instance, contract);

        /// <summary>
        /// Uses the resolver from Locator.GetLocator(); the overload below takes a caller-supplied
        /// resolver instead.
        /// </summary>
        public static void SetupIOC() => SetupIOCInternal(Locator.GetLocator());

        /// <param name="resolver">IDependencyResolver instance.</param>
        public static void SetupIOC(IDependencyResolver resolver) => SetupIOCInternal(resolver);

        /// <summary>
        /// Empty body, so SetupIOC has no effect on either resolver.
        /// </summary>
        private static void SetupIOCInternal(IDependencyResolver resolver)
        {
        }
    }

    /// <summary>
    /// This attribute tells Splat that this is property needs to be dependency injected. Note
    /// however that you need to set the DI framework to do constructor injection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal class DependencyInjectionPropertyAttribute : Attribute
    {
    }

    /// <summary>
    /// This attribute tells Splat that this is constructor needs to be called for dependecy
    /// injection. Note however that you need to set the DI framework to do constructor injection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    internal class DependencyInjectionConstructorAttribute : Attribute
    {
    }
}
