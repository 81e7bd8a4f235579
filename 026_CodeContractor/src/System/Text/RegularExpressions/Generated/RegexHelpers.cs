namespace System.Text.RegularExpressions.Generated
{
    using System;
    using System.CodeDom.Compiler;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Threading;

    /// <summary>Helper methods used by generated <see cref="Regex"/>-derived implementations.</summary>
    [GeneratedCode("System.Text.RegularExpressions.Generator", "7.0.10.26716")]
    internal static class RegexHelpers
    {
        /// <summary>Default timeout value set in <see cref="AppContext"/>, or InfiniteMatchTimeout if none was set.</summary>
        internal static readonly TimeSpan DefaultTimeout = AppContext.GetData("REGEX_DEFAULT_MATCH_TIMEOUT") is TimeSpan timeout ? timeout : Regex.InfiniteMatchTimeout;

        /// <summary>Whether a timeout was set, such that we should skip timeout checking if it wasn't set.</summary>
        internal static readonly bool HasTimeout = DefaultTimeout != Timeout.InfiniteTimeSpan;

        /// <summary>Determines whether the specified character is considered to be in the ECMA set of characters in &quot;\w&quot;, which is the same as [a-zA-Z_0-9].</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static bool IsWordChar(char ch)
        {
            ReadOnlySpan<byte> bitmap = new byte[] { 0, 0, 0, 0, 0, 0, 255, 3, 254, 255, 255, 135, 254, 255, 255, 7 };
            int chDiv8 = ch >> 3;
            return (uint)chDiv8 < (uint)bitmap.Length ? (bitmap[chDiv8] & (1 << (ch & 0x7))) != 0 : IsBoundaryLookup(ch);

            bool IsBoundaryLookup(char value) =>
                CharUnicodeInfo.GetUnicodeCategory(value) is UnicodeCategory.UppercaseLetter or UnicodeCategory.LowercaseLetter or UnicodeCategory.TitlecaseLetter or UnicodeCategory.ModifierLetter or UnicodeCategory.OtherLetter or UnicodeCategory.NonSpacingMark or UnicodeCategory.DecimalDigitNumber or UnicodeCategory.ConnectorPunctuation;
        }
    }
}
