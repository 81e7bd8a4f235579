// Stands in for ICSharpCode.CodeConverter.Common.DefaultReferences, the references a conversion binds the code with.
using Microsoft.CodeAnalysis;

namespace ICSharpCode.CodeConverter.Common
{
    public static class DefaultReferences
    {
        private static readonly Lazy<IReadOnlyCollection<PortableExecutableReference>> _runtime = new(() =>
            ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") ?? "")
                .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
                .Select(path => MetadataReference.CreateFromFile(path))
                .ToArray());

        /// <summary> The framework assemblies of the running runtime (the original ships netstandard2.0 ones). </summary>
        public static IReadOnlyCollection<PortableExecutableReference> NetStandard2 => _runtime.Value;
    }
}
