/*
 * Runs the shared dependency setup whenever a fixture instance is constructed.
 */
using ObsaNex.Assemblies;
using Splat;

namespace VALVINOR.UnitTest
{
	public sealed class BootstrapDIFixture
	{
		public BootstrapDIFixture()
		{
			BootstrapDI.Initialize();
		}
	}
}
