/*
 * Translates Visual Basic workflow expressions to C# by wrapping each one in a small generated VB
 * module and converting it with ICSharpCode.CodeConverter. Initialize starts one static preamble
 * with Imports lines, a module and Sub header, and argument declarations.
 * AddContainerVariablesToPreamble appends more Dim lines. TranslateExpressionAsync adds the
 * expression as an assignment, converts the whole module and pulls the right-hand side back out of
 * the C# text. Every caller shares the preamble, so Initialize, which discards everything added
 * before, must run before a scope's variables are added.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UIPathConverter.UIPathStructure;

namespace WWFConverter.EVVIVIO_Converter
{
    internal static class VisualBasicToCSharpExpressionTranslator
    {
        private static StringBuilder VisualBasicPreambleBuilder { get; set; }

        static VisualBasicToCSharpExpressionTranslator()
        {
            VisualBasicPreambleBuilder = new StringBuilder();
        }

        public static void Initialize(IEnumerable<string> namespaces, IEnumerable<UIPathArgument> arguments)
        {
            // Replacing the builder drops the previous declarations. The Sub stays open because
            // TranslateExpressionAsync closes it after the expression.
            VisualBasicPreambleBuilder = new StringBuilder();
            foreach (var ns in namespaces)
            {
                VisualBasicPreambleBuilder.AppendLine($"Imports {ns}");
            }

            VisualBasicPreambleBuilder.AppendLine("Module Module1");
            VisualBasicPreambleBuilder.AppendLine("Sub Main()");
            AddArgumentsToPreamble(arguments);
        }

        private static string GetVisualBasicArgumentType(string argumentType)
        {
            // Group 2 keeps the inner type: "InArgument(x:String)" becomes "x:String".
            if (argumentType.StartsWith("InArgument") || argumentType.StartsWith("OutArgument"))
            {
                argumentType = System.Text.RegularExpressions.Regex.Match(argumentType, @"^(In|Out)Argument\((.*)\)$").Groups[2].Value;
            }
            // Prefixes are dropped from both type arguments: "scg:Dictionary(x:String, x:Object)"
            // gives "New Dictionary(Of String, Object)".
            if (argumentType.StartsWith("scg:Dictionary"))
            {
                var match = System.Text.RegularExpressions.Regex.Match(argumentType, @"\(.+:(.*), .+:(.*)\)");
                var firstType = match.Groups[1].Value;
                var secondType = match.Groups[2].Value;
                return $"New Dictionary(Of {firstType}, {secondType})";
            }
            if (argumentType.Contains(":"))
            {
                // Namespace prefixes are removed and generic arguments get Of: x:String becomes String.
                return System.Text.RegularExpressions.Regex.Replace(argumentType, @"\w+:", "").Replace("(", "(Of ");
            }

            // A type name with no prefix is used as it stands.
            return argumentType;
        }

        public static void AddContainerVariablesToPreamble(IEnumerable<UIPathArgument> variables)
        {
            foreach (var variable in variables)
            {
                var variableType = GetVisualBasicArgumentType(variable.XAMLTypeName);
                VisualBasicPreambleBuilder.AppendLine($"Dim {variable.Name} As {variableType}");
            }
        }

        public static void AddArgumentsToPreamble(IEnumerable<UIPathArgument> arguments)
        {
            foreach (var argument in arguments)
            {
                var argumentType = GetVisualBasicArgumentType(argument.XAMLTypeName);
                // Dots in argument names become underscores because a VB identifier cannot contain
                // a dot.
                VisualBasicPreambleBuilder.AppendLine($"Dim {argument.Name.Replace(".", "_")} As {argumentType}");
            }
        }

        public static async System.Threading.Tasks.Task<string> TranslateExpressionAsync(string visualBasicExpression)
        {
            // A null expression is treated as empty.
            visualBasicExpression = string.IsNullOrEmpty(visualBasicExpression) ? "" : visualBasicExpression;
            var vbNetCode = visualBasicExpression;

            var isVariable = false;

            // The outer brackets are removed for translation and put back on the result, e.g.
            // "[a]" comes back as "[" plus the translated text plus "]".
            if (vbNetCode.StartsWith("[") && vbNetCode.EndsWith("]"))
            {
                isVariable = true;
                vbNetCode = vbNetCode.Substring(1, vbNetCode.Length - 2);
            }

            StringBuilder codeBuilder = new StringBuilder();
            codeBuilder.AppendLine(VisualBasicPreambleBuilder.ToString());
            // Assigning to a fixed local name lets the converted value be found by regex
            // afterwards.
            codeBuilder.AppendLine($"Dim vb_to_csharp_translation_result = {vbNetCode}");
            codeBuilder.AppendLine("End Sub");
            codeBuilder.AppendLine("End Module");

            var vbNetToCSharpConversion = new ICSharpCode.CodeConverter.CodeWithOptions(codeBuilder.ToString());
            vbNetToCSharpConversion.SetFromLanguage("Visual Basic", 14);
            vbNetToCSharpConversion.SetToLanguage("C#", 6);
            vbNetToCSharpConversion.WithTypeReferences(ICSharpCode.CodeConverter.Common.DefaultReferences.NetStandard2);
            var csharpCode = (await ICSharpCode.CodeConverter.CodeConverter.ConvertAsync(vbNetToCSharpConversion)).ConvertedCode;

            // The greedy group takes everything up to the last ";" on the matched line.
            var match = System.Text.RegularExpressions.Regex.Match(csharpCode, @"vb_to_csharp_translation_result = (.*);");
            if (match.Success)
            {
                if (isVariable)
                    return "[" + match.Groups[1].Value + "]";
                return match.Groups[1].Value;
            }
            // When no assignment is found, the original input is returned untranslated, brackets
            // included.
            return visualBasicExpression;
        }       
    }
}
