/*
 * Holds the shared steps the Smart activities use to talk to the GPT engine. It builds a system
 * prompt describing the available data, pulls the C# code out of the model's markdown answer,
 * strips comments and leading usings, and trims a method body to its balanced braces. A caller
 * builds the prompt with a GetSystemContext overload, then runs GetCodeFromMarkdown and
 * CodePreparation on the reply, and NormalizeBraces for method-shaped answers. Each parsing step
 * reports failure by returning an empty string instead of throwing, and the activities check for
 * that before running anything.
 */
using VALVINOR;
using VALVINOR.Engine;
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using static CodeContractor.TypeHelper;

namespace Activities.ML.GPT.Actions
{
    internal static class SmartCodeHelper
    {
        /// <summary>
        /// Fixed instructions placed at the top of every system prompt; GetCodeFromMarkdown depends
        /// on the model following the Markdown-block rule.
        /// </summary>
        private const string CodeSystemContext =
            "Write the C# code for ONLY the method." + "\r\n" +
            "The code must be located in a Markdown block for C#." + "\r\n" +
            "No comments." + "\r\n" +
            "No usings." + "\r\n" +
            "No rest of program";

        /// <summary>
        /// Describes each Context variable with a header line of name and type representation, then
        /// adds details for the first matching case: null value, DataRow, DataTable, or any other
        /// class type. Value types such as int get only the header. The namespace list is appended
        /// last.
        /// </summary>
        public static string GetSystemContext(Context context)
        {
            var sb = new StringBuilder();
            sb.AppendLine(CodeSystemContext);
            foreach (var variable in context)
            {
                sb.AppendLine($"{variable.Name} <{variable.TypeRepresentation}>");
                if (variable.Value == null)
                {
                    sb.AppendLine(" IsNull = true");
                    continue;
                }

                // The columns are taken from row.Table, the table that owns the row.
                if (variable.Type == typeof(DataRow))
                {
                    sb.AppendLine("\tDataRow columns:");
                    var row = (DataRow)variable.Value;
                    foreach (DataColumn column in row.Table.Columns)
                    {
                        sb.AppendLine($"\t{column.ColumnName} <{CodeContractor.TypeHelper.GetRepresentation(column.DataType, true)}>;");
                    }
                    continue;
                }

                if(variable.Type == typeof(DataTable))
                {
                    sb.AppendLine("\tColumns:");
                    var table = (DataTable)variable.Value;
                    foreach(DataColumn column in table.Columns) 
                    {
                        sb.AppendLine($"\t\t[{column.ColumnName}] <{CodeContractor.TypeHelper.GetRepresentation(column.DataType, true)}>;"); 
                    }
                    continue;
                }

                // Reflection lists public instance and static members, and GetMethods also returns
                // inherited methods and property accessors such as get_Name, so these appear next
                // to the type's own methods.
                if (variable.Type.IsClass)
                {
                    var fields = variable.Type.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                    var properties = variable.Type.GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                    var methods = variable.Type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                    if(fields.Any()) 
                    {
                        sb.AppendLine("\tFields:");
                        foreach(var field in fields) 
                        {
                            sb.AppendLine($"\t\t{field.Name} <{CodeContractor.TypeHelper.GetRepresentation(field.FieldType, true)};>");
                        }
                    }
                    if(properties.Any()) 
                    {
                        sb.AppendLine("\tProperties:");
                        foreach(var property in properties) 
                        {
                            sb.AppendLine($"\t\t{property.Name} <{CodeContractor.TypeHelper.GetRepresentation(property.PropertyType, true)};>");
                        }
                    }
                    if(methods.Any()) 
                    {
                        sb.AppendLine("\tMethods:");
                        foreach(var method in methods) 
                        {
                            var parameters = method.GetParameters();
                            // Each parameter renders as its type representation, a space and its
                            // name, joined by commas, giving lines like 'R Name(T1 a, T2 b);'.
                            var parameterTypes = string.Join(", ", parameters.Select(p => CodeContractor.TypeHelper.GetRepresentation(p.ParameterType, true) + " " + p.Name));
                            sb.AppendLine($"\t\t{CodeContractor.TypeHelper.GetRepresentation(method.ReturnType, true)} {method.Name}({parameterTypes});");
                        }
                    }
                }
            }

            sb.AppendLine(GetUsingContext());
            return sb.ToString();
        }

        /// <summary>
        /// Builds the prompt for table activities from the fixed instructions, the table's type,
        /// each column's name and type, and then the namespaces. A null dataTable throws
        /// NullReferenceException at GetType.
        /// </summary>
        public static string GetSystemContext(DataTable dataTable)
        {
            var sb = new StringBuilder();
            sb.AppendLine(CodeSystemContext);
            sb.AppendLine($"DataTable: <{(dataTable).GetType().Representation()}>");
            sb.AppendLine("    Columns:");
            foreach(DataColumn column in dataTable.Columns) 
            {
                sb.AppendLine($"     [{column.ColumnName}] <{CodeContractor.TypeHelper.GetRepresentation(column.DataType, true)}>;");
            }

            sb.AppendLine(GetUsingContext());
            return sb.ToString();
        }

        /// <summary>
        /// Returns the body of the first fenced block, without its fence lines; the block opens on
        /// a line that reads exactly ```csharp or ```cs after trimming. It returns empty if a
        /// second opening fence comes before the close, if a bare ``` line comes before any opening
        /// fence, or if the text ends without a closing fence. Blank lines are dropped by the
        /// split.
        /// </summary>
        public static string GetCodeFromMarkdown(string text)
        {
            var lines = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var sbCode = new StringBuilder();

            var startSigns = new string[] { "```csharp", "```cs" };
            var endSign = "```";

            bool isStarted = false;
            foreach (var line in lines)
            {
                var trimmedLine = line.Trim();
                // Matching is exact and case-sensitive, so a fence such as ```c# does not open a
                // block.
                if (startSigns.Contains(trimmedLine))
                {
                    if (!isStarted)
                    {
                        isStarted = true;
                        continue;
                    }
                    else // another cs markdown has started, return string.Empty
                    {
                        return string.Empty;
                    }
                }
                if (endSign.Equals(trimmedLine))
                {
                    if (isStarted)
                    {
                        return sbCode.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                if (isStarted)
                {
                    sbCode.AppendLine(line);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Removes everything from // to the end of each line and drops blank lines. Lines starting
        /// with 'using ' are skipped only while nothing has been kept yet, so a using inside the
        /// body survives. For example, 'using System;' followed by 'return x; // done' becomes
        /// 'return x; ' and a newline.
        /// </summary>
        public static string CodePreparation(string text)
        {
            text = Regex.Replace(text, @"//.*$", "", RegexOptions.Multiline);
            var lines = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var sb = new StringBuilder();
            foreach (var line in lines)
            {
                if (line.StartsWith("using ") && sb.Length == 0)//gpt may add usings before csharp code
                {
                    continue;
                }
                if (!string.IsNullOrWhiteSpace(line))
                {
                    sb.AppendLine(line);
                }
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Cuts the code just after the brace that closes the first opening brace, which drops any
        /// text after a method body. For example, '{ a(); } extra' gives '{ a(); }'. A '}' before
        /// any '{', or braces still open at the end, give empty; code with no braces comes back
        /// unchanged.
        /// </summary>
        public static string NormalizeBraces(string code)
        {
            int braceCount = 0;

            for (int i = 0; i < code.Length; i++)
            {
                if (code[i] == '{')
                {
                    braceCount++;
                }
                else if (code[i] == '}')
                {
                    braceCount--;
                    if (braceCount == -1)
                    {
                        return string.Empty;
                    }
                    if (braceCount == 0)
                    {
                        return code.Substring(0, i + 1);
                    }
                }
            }
            if (braceCount != 0)
            {
                return string.Empty;
            }

            return code;
        }

        /// <summary>
        /// Lists Coder.DefaultNamespaces one per line. These are the same namespaces the activities
        /// pass to Coder.ExecuteExpression.
        /// </summary>
        private static string GetUsingContext()
        {
            var usings = string.Join(Environment.NewLine, Coder.DefaultNamespaces);
            return "\r\n" + 
                "You have this namespaces (usings):" + "\r\n" +
                usings;
        }
    }
}
