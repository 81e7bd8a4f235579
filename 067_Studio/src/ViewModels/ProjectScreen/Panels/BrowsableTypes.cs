using System;
using System.Collections.Generic;
using System.Linq;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>The types a parameter or variable can be given in the type browser: the public types of the loaded assemblies.</summary>
	internal static class BrowsableTypes
	{
		public static IEnumerable<Type> All => AppDomain.CurrentDomain.GetAssemblies()
			.Where(assembly => !assembly.IsDynamic)
			.SelectMany(assembly =>
			{
				try
				{
					return assembly.GetExportedTypes();
				}
				catch (Exception)
				{
					// An assembly whose dependencies cannot be loaded offers no types.
					return Type.EmptyTypes;
				}
			});
	}
}
