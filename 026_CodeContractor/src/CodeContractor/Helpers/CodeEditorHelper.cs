/*
 * Converts between raw code text and a C# verbatim string literal that contains it, and back
 * again.
 */
using CodeContractor.FeatureManagement;
using System;

namespace CodeContractor.Helpers
{
    public static class CodeEditorHelper
    {
        public static string TranslateCodeToExpression(string code)
        {
            // With the flag on, blank code gives an empty expression instead of @"". Otherwise
            // quotes are doubled, so say "hi" becomes @"say ""hi""", and null becomes @"".
            if (RpaFeatureManager.Default.IsEnabled(Features.EnableCSharpExpressiaonAsCode) && string.IsNullOrWhiteSpace(code))
            {
                return "";
            }
            // We always return it as a verbatim string literal.
            return "@\"" + code?.Replace("\"", "\"\"") + "\"";
        }

        public static string TranslateStringToExpression(string code)
        {
            // We always return it as a verbatim string literal.
            return "@\"" + code?.Replace("\"", "\"\"") + "\"";
        }

        public static string TranslateExpressionToCode(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                return "";
            }

            string result = expression.Trim();

            bool isStringLiteral = false;

            // In the reverse direction, @"a""b" loses the @, then its outer quotes, and its
            // doubled quotes collapse to give a"b. A regular literal such as "a\"b" has \" and \\
            // unescaped instead.
            if (result[0] == '@')
            {
                isStringLiteral = true;
                result = result.TrimStart('@');
            }

            if (result.StartsWith('"') && result.Length > 1)
            {
                result = result.Substring(1);
            }

            if (result.EndsWith('"'))
            {
                // A lone quote character leaves nothing behind, so it becomes empty.
                result = result.Length > 1 ? result.Substring(0, result.Length - 1) : "";
            }

            if (isStringLiteral)
            {
                result = result.Replace("\"\"", "\"");
            }
            else
            {
                result = result.Replace("\\\"", "\"").Replace("\\\\", "\\");
            }

            return result;
        }
    }
}
