using System.Collections.Generic;

namespace VALVINOR.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Joins the values with ", " unless another separator is given.
    /// </summary>
    public static string Join(this IEnumerable<string> values, string separator = ", ") => string.Join(separator, values);

    public static bool IsNotEmpty(this string value) => !string.IsNullOrEmpty(value);
}
