// Stands in for ICSharpCode.CodeConverter (CodeWithOptions, Common.DefaultReferences, CodeConverter.ConvertAsync,
// ConversionResult.ConvertedCode), which is not served. Only Visual Basic to C# is done, on Roslyn's VB parser
// and semantic model (VisualBasicToCSharp.cs).
using Microsoft.CodeAnalysis;

namespace ICSharpCode.CodeConverter
{
    /// <summary> Source text with the languages to convert between and the references to bind it with. </summary>
    public class CodeWithOptions
    {
        public CodeWithOptions(string text) => Text = text;

        public string Text { get; }
        public string FromLanguage { get; private set; } = "C#";
        public int FromLanguageVersion { get; private set; } = 6;
        public string ToLanguage { get; private set; } = "Visual Basic";
        public int ToLanguageVersion { get; private set; } = 14;
        public IReadOnlyCollection<PortableExecutableReference> References { get; private set; } = Array.Empty<PortableExecutableReference>();

        public CodeWithOptions SetFromLanguage(string name = "C#", int version = 6)
        {
            FromLanguage = name;
            FromLanguageVersion = version;
            return this;
        }

        public CodeWithOptions SetToLanguage(string name = "Visual Basic", int version = 14)
        {
            ToLanguage = name;
            ToLanguageVersion = version;
            return this;
        }

        public CodeWithOptions WithTypeReferences(IReadOnlyCollection<PortableExecutableReference> references)
        {
            References = references;
            return this;
        }
    }

    public class ConversionResult
    {
        public ConversionResult(string convertedCode) => ConvertedCode = convertedCode;

        public string ConvertedCode { get; }
    }

    public static class CodeConverter
    {
        public static Task<ConversionResult> ConvertAsync(CodeWithOptions code)
        {
            if (code.FromLanguage != "Visual Basic" || code.ToLanguage != "C#")
                throw new NotSupportedException($"{code.FromLanguage} to {code.ToLanguage} is not supported");
            return Task.Run(() => new ConversionResult(VisualBasicToCSharp.Convert(code.Text, code.FromLanguageVersion, code.References)));
        }
    }
}
