/*
 * Registers the assembly load context service as a lazy Splat singleton and sets up the container
 * at most once per process, using double-checked locking.
 */
using ObsaNex.Assemblies;
using Splat;

namespace VALVINOR.UnitTest
{
	public static class BootstrapDI
	{
		private static readonly object _lock = new object();
		private static volatile bool _isInitialized = false;

		public static void Initialize()
		{
			if (_isInitialized)
			{
				return;
			}

			lock (_lock)
			{
				// The second check stops a thread that waited on the lock from registering again
				// after another thread finished.
				if (_isInitialized)
				{
					return;
				}

				SplatRegistrations.RegisterLazySingleton<
					IAssemblyLoadContextService, AssemblyLoadContextService>();
				SplatRegistrations.SetupIOC();
				_isInitialized = true;
			}
		}
	}
}
