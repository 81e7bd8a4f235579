namespace MiraLia.Extensions;

internal static class AppDomainExtensions
{
    /// <summary>
    /// Public types of every loaded assembly; assemblies that cannot list their types are skipped.
    /// </summary>
    internal static IEnumerable<Type> EnumerateAllTypes(this AppDomain domain)
    {
        foreach (var assembly in domain.GetAssemblies())
        {
            Type[] types;
            try
            {
                types = assembly.GetExportedTypes();
            }
            catch (Exception)
            {
                continue;
            }

            foreach (var type in types)
            {
                yield return type;
            }
        }
    }
}
