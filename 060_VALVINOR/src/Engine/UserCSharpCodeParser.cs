/*
 * Splits user C# code into the namespaces it imports with a leading-tilde syntax and the remaining
 * code. Parse runs the same regex twice, once to collect the names and once to strip the
 * directives, then trims the result.
 */
using System.Collections.Immutable;
using System.Text.RegularExpressions;

namespace VALVINOR.Engine;

internal static partial class UserCSharpCodeParser
{
    internal static ParseResult Parse(string csharpCode)
    {
        ArgumentNullException.ThrowIfNull(csharpCode);

        return new ParseResult()
        {
            TrimmedCSharpCode = TrimImportedNamespaces(csharpCode),
            ImportedNamespaces = GetImportedNamespaces(csharpCode),
        };
    }

    private static ImmutableArray<string> GetImportedNamespaces(string csharpCode)
    {
        MatchCollection matches = GetImportedNamespacesRegex().Matches(csharpCode);
        if (matches != null && matches.Count == 0)
        {
            return ImmutableArray<string>.Empty;
        }

        var builder = ImmutableArray.CreateBuilder<string>(matches.Count);
        foreach (Match match in matches!)
        {
            // The last group is the only capture group: the namespace text without the tilde or
            // the semicolon.
            builder.Add(match.Groups[^1].Value);
        }

        return builder.ToImmutable();
    }

    private static string TrimImportedNamespaces(string csharpCode)
    {
        return GetImportedNamespacesRegex().Replace(csharpCode, string.Empty).Trim();
    }

    /// <summary>
    /// A directive is optional whitespace, a tilde, a lazy run of non-whitespace and a semicolon,
    /// starting at a line start or right after a semicolon. Example: "~System.Text;~System.IO; var
    /// x = 1;" yields System.Text and System.IO, and the trimmed code "var x = 1;".
    /// </summary>
    [GeneratedRegex(@"(?<=;|^)\s*~([^\s]+?);", RegexOptions.Multiline)]
    private static partial Regex GetImportedNamespacesRegex();

    internal readonly record struct ParseResult(string TrimmedCSharpCode, ImmutableArray<string> ImportedNamespaces);
}
