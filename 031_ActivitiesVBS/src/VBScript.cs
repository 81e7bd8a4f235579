/*
 * Turns a VBScript source file into a runnable copy with injected inputs and printed outputs. The
 * constructor reads the file into numbered blocks, one per non-comment line starting at 10000, and
 * records each name declared on a dim line with its block number. GenerateExecuteScript then adds
 * block 0 with helper functions, blocks 1 to n that declare and assign each input, the next block
 * with On Error Resume Next, and a block numbered int.MaxValue that echoes each output key and the
 * error number. Input names already declared with dim in the source are first removed from those
 * source lines. The blocks are sorted by number, joined and written as UTF-16 to a temporary file.
 */
namespace Activities.VBS;

using VALVINOR.Core.Extensions;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Globalization;
using Activities.VBS.Properties;
using System.Resources;

/// <summary>
/// Contains filepath and converted block of source script.
/// </summary>
internal sealed class VBScriptBlock
{
    /// <summary>
    /// Gets or sets the value of the block.
    /// </summary>
    public int BlockNumber { get; set; }

    /// <summary>
    /// Gets or sets the text of the block.
    /// </summary>
    public string Text { get; set; }
}

/// <summary>
/// Source script class.
/// </summary>
public sealed partial class VBScript
{
    private const string ScriptDefineVariableKeyword = "dim";
    private const string ScriptCommentKeyword = "'";
    private const string ScriptNewLineKeyword = "vbcrlf";
    /// <summary>
    /// Source lines are numbered from here, and only fewer inputs than this are allowed, so input
    /// blocks 1 to n sort before the source lines.
    /// </summary>
    private const int CountReservedBlocks = 10000;
    /// <summary>
    /// Gives the output echo block the highest number so it sorts after every source line.
    /// </summary>
    private const int NumberOutputBlock = int.MaxValue;

    private readonly List<VBScriptBlock> _blocks;
    private readonly string _filePathSourceScript;
    /// <summary>
    /// Maps lowercased dim names to the block of the line that declares them; TryAdd keeps the
    /// first declaration when a name repeats.
    /// </summary>
    private readonly Dictionary<string, int> _variableSourceScript = new Dictionary<string, int>();

    /// <summary>
    /// Object initialization from the specified file path.
    /// </summary>
    /// <param name="filePath">
    /// Full path to vbs source script file.
    /// </param>
    public VBScript(string filePath)
    {
        _filePathSourceScript = filePath;
        _blocks = ReadSourceScriptFile(filePath);
    }

    private List<VBScriptBlock> ReadSourceScriptFile(string filePath)
    {
        var blocks = new List<VBScriptBlock>();
        var encoding = EncodingHelper.GetFileEncoding(filePath);

        using (StreamReader streamReader = new StreamReader(filePath, encoding))
        {
            string sourceLineScript;
            int blockNumber = CountReservedBlocks;

            while ((sourceLineScript = streamReader.ReadLine()) != null)
            {
                // Only lines whose very first character is ' are dropped; indented comments and
                // blank lines are kept as blocks.
                if (!sourceLineScript.StartsWith(ScriptCommentKeyword, StringComparison.InvariantCultureIgnoreCase))
                {
                    VBScriptBlock script = new()
                    {
                        BlockNumber = blockNumber,
                        Text = VariableExtraction(sourceLineScript, blockNumber),
                    };

                    blocks.Add(script);
                    blockNumber++;
                }
            }

            return blocks;
        }
    }

    private string VariableExtraction(string line, int blockNumber)
    {
        // Only lines that begin with dim after trimming feed the variable map; the line text
        // itself is returned unchanged.
        if (line.Trim().StartsWith(ScriptDefineVariableKeyword, StringComparison.InvariantCultureIgnoreCase))
        {
            // Array bounds are cut off, so Dim a, b(5) records a and b.
            var variables = GetVariables(line).Select(x => ParenthesizedPartRegex().Replace(x, string.Empty));

            foreach (var variable in variables)
            {
                _variableSourceScript.TryAdd(variable, blockNumber);
            }
        }

        return line;
    }

    private static IEnumerable<string> GetVariables(string line)
    {
        // The result is lowercased, so names are matched in lowercase; only the leading "dim"
        // keyword is removed.
        return Regex.Replace(line.Trim().ToLower(), "^" + ScriptDefineVariableKeyword + "\\s+", string.Empty).Split(',').Select(x => x.Trim());
    }

    /// <summary>
    /// OrderBy is stable, so blocks with equal numbers keep the order they were added in; each
    /// block ends with a newline.
    /// </summary>
    private string BuildScriptBlocksToString()
    {
        var builder = new StringBuilder();

        foreach (var block in _blocks.OrderBy(x => x.BlockNumber))
        {
            builder.AppendLine(block.Text);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Writes UTF-16 little-endian with a byte order mark; any exception returns false so
    /// GenerateExecuteScript can try its fallback path.
    /// </summary>
    private bool TryWriteScriptToFile(string filePath, string source)
    {
        try
        {
            UnicodeEncoding encoding = new(bigEndian: false, byteOrderMark: true);
            using (StreamWriter outputFile = new(filePath, append: false, encoding: encoding))
            {
                outputFile.Write(source);
                outputFile.Close();
                return true;
            }
        }
        catch
        {
            return false;
        }
    }

    private void AddIOParameters(Dictionary<string, object> inputs, List<object> outputKeys)
    {
        int blockNumber = 0;
        // A null dictionary becomes empty, so the helper block and the On Error line are still
        // added.
        inputs ??= new Dictionary<string, object>();

        if (inputs != null)
        {
            // Keeps input block numbers below CountReservedBlocks, where the source lines begin.
            if (inputs.Count >= CountReservedBlocks)
            {
                throw new ArgumentException("A lot of input parameters.");
            }

            // Strips input names from the source's dim lines so that each input is declared once,
            // by its own block.
            ClearDuplicte(inputs);

            // Block 0 sorts first and defines the two helpers the output block calls. One escapes
            // line breaks, quotes and square brackets in strings; the other prints an array as
            // [item; item] with strings quoted, the syntax GetItems splits. For example, an array
            // of "x" and 1 prints ['x'; 1].
            VBScriptBlock scriptBlock = new()
            {
                BlockNumber = blockNumber,
                Text = "Function clearString6135a23e581(str)\r\n\tstr = Replace(str, vbcrlf, \"{{{vbcrlf}}}\")\r\n\tstr = Replace(str, \"'\", \"\\'\")\r\n\tstr = Replace(str, \"[\", \"\\[\")\r\n\tstr = Replace(str, \"]\", \"\\]\")\r\n\tclearString6135a23e581 = str\r\nEnd Function\r\n\r\nFunction returnArrayf271472da(c37301a5f271472da486135a23e581ca)\r\n\tresult = \"[\"\r\n\r\n\tFor counter = 0 To UBound(c37301a5f271472da486135a23e581ca)\r\n\t   if TypeName(c37301a5f271472da486135a23e581ca(counter)) = \"String\" then\r\n\t\t\tresult = result + \"'\" + clearString6135a23e581(c37301a5f271472da486135a23e581ca(counter)) + \"'; \"\r\n\t   else\r\n\t\t\tresult = result + \"\" + CStr(c37301a5f271472da486135a23e581ca(counter)) + \"; \"\r\n\t   end if\r\n\tNext\r\n\r\n   if Len(result) > 1 then result = Left(result, Len(result) - 2)\r\n   returnArrayf271472da = result + \"]\"\r\nEnd Function"
            };
            _blocks.Add(scriptBlock);

            foreach (var inputElem in inputs)
            {
                // Incremented first, so the inputs take blocks 1 to n after helper block 0.
                blockNumber++;

                // Strings are not ICollection, so they take the scalar branch below.
                if (inputElem.Value is ICollection)
                {
                    var (inputCollectionString, countArrayElements) = CastInputCollectionValue(inputElem.Key, inputElem.Value);
                    // Dim takes the upper bound: three elements give Dim x(2) followed by x(0)=,
                    // x(1)= and x(2)= lines.
                    string blockValue = $"Dim {inputElem.Key}({countArrayElements}){System.Environment.NewLine}{inputCollectionString}";
                    _blocks.Add(new VBScriptBlock() { BlockNumber = blockNumber, Text = blockValue });
                }
                else
                {
                    // A scalar input becomes two lines, for example Dim n and then n=5.
                    string blockValue = $"Dim {inputElem.Key}{System.Environment.NewLine}{inputElem.Key}={CastInputNoCollectionValue(inputElem.Value)}";
                    _blocks.Add(new VBScriptBlock() { BlockNumber = blockNumber, Text = blockValue });
                }
            }
        }

        blockNumber++;
        // Numbered one past the last input; it makes later runtime errors skip to the next
        // statement, so the output block still runs and reports Err.Number.
        _blocks.Add(new VBScriptBlock() { BlockNumber = blockNumber, Text = "On Error Resume Next" });

        if (outputKeys != null)
        {
            StringBuilder outputLines = new StringBuilder();

            // Each key is inserted by its ToString text, with its case unchanged.
            var outputs = outputKeys.Select(x => x.ToString());

            foreach (var element in outputs)
            {
                // The template's VBSTemplates.OutputKey placeholder is replaced by each key.
                // Strings print as key='escaped text', arrays go through the list helper, Booleans
                // print as key=!1 or key=!0, and anything else goes through CStr; each is followed
                // by an {Error=n} line, so n = 5 prints n=5 and then {Error=0}.
                outputLines.AppendLine("if TypeName({outputKey}) = \"String\" then\r\n\tWScript.Echo \"{outputKey}\" + \"=\" + \"'\" + clearString6135a23e581({outputKey}) + \"'\"\r\nelseif TypeName({outputKey}) = \"Variant()\" then\r\n\tWScript.Echo \"{outputKey}\" + \"=\" + returnArrayf271472da({outputKey})\r\nelseIf TypeName({outputKey}) = \"Boolean\" then\r\n    if {outputKey} then\r\n\t    WScript.Echo \"{outputKey}\" + \"=!1\"\r\n    else\r\n\t    WScript.Echo \"{outputKey}\" + \"=!0\"\r\n    end if\r\nelse\r\n\tWScript.Echo \"{outputKey}\" + \"=\" + CStr({outputKey})\r\nend if\r\n\r\nWscript.Echo \"{Error=\" & CStr(Err.Number) & \"}\"".Replace(VBSTemplates.OutputKey, element));
            }

            _blocks.Add(new VBScriptBlock() { BlockNumber = NumberOutputBlock, Text = outputLines.ToString() });
        }
        else
        {
            // With no keys only the error line is printed, and ExecuteHelper still checks it.
            _blocks.Add(new VBScriptBlock() { BlockNumber = NumberOutputBlock, Text = "Wscript.Echo \"{Error=\" & CStr(Err.Number) & \"}\"" });
        }
    }

    private void ClearDuplicte(Dictionary<string, object>? inputs)
    {
        if (inputs == null)
        {
            return;
        }

        // Keys are lowercased to match the lowercased names in _variableSourceScript.
        var inputKeys = inputs.Keys.Select(x => x?.ToLower()).ToList();

        foreach (var key in inputKeys)
        {
            if (!string.IsNullOrEmpty(key) && _variableSourceScript.ContainsKey(key))
            {
                RemoveSourceVariable(key);
            }
        }
    }

    /// <summary>
    /// Returns one assignment line per element plus the upper bound, which is the count minus one;
    /// three elements give x(0) to x(2) and 2.
    /// </summary>
    private (string CollectionString, int CountArrayElements) CastInputCollectionValue(string key, object value)
    {
        if (!(value is ICollection))
        {
            throw new ArgumentException("Type must be 'ICollection'.");
        }

        var collectionString = new StringBuilder();
        var countArrayElements = 0;
        ICollection elements = value as ICollection;

        if (!(value is ICollection))
        {
            elements = new List<object>();
        }

        foreach (var element in elements)
        {
            collectionString.AppendLine($"{key}({countArrayElements})={CastInputNoCollectionValue(element)}");
            countArrayElements++;
        }

        return (collectionString.ToString(), countArrayElements - 1);
    }

    private string CastInputNoCollectionValue(object? value)
    {
        if (value == null)
        {
            // Interpolating null gives an empty string, so a null input is assigned the VBScript
            // literal "".
            return $"\"{value}\"";
        }

        if (value is string)
        {
            // Embedded quotes are doubled, as VBScript string literals require.
            var escapedValue = value.ToString()?.Replace("\"", "\"\"");
            var lines = escapedValue?.Split(new[] { "\r\n", "\n", System.Environment.NewLine }, StringSplitOptions.None);

            if (lines != null && lines.Length > 1)
            {
                // A multi-line value is joined with vbcrlf, so a\r\nb becomes "a" + vbcrlf + "b".
                var clearLines = string.Join($"\" + {ScriptNewLineKeyword} + \"", lines);
                return "\"" + clearLines + "\"";
            }
            else
            {
                return $"\"{escapedValue}\"";
            }
        }

        if (value is DateTime dateTime)
        {
            // Written as a VBScript date literal in invariant MM/dd/yyyy HH:mm:ss form between #
            // signs.
            return "#" + dateTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
        }

        // The invariant culture keeps a dot as the decimal mark, so 2.5 stays 2.5 on any machine
        // culture, and true becomes True.
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Rewrites the source dim line that declared the name and keeps its other names; if none
    /// remain, the block becomes empty and is written as a blank line.
    /// </summary>
    private void RemoveSourceVariable(string? variable)
    {
        if (_variableSourceScript.ContainsKey(variable))
        {
            var blockNumber = _variableSourceScript[variable];
            var block = _blocks.Find(x => x.BlockNumber == blockNumber);

            if (block != null && !string.IsNullOrEmpty(block.Text))
            {
                // The other names on the same dim line are kept; names are compared whole, without
                // their parenthesised bounds.
                var blockVariables = GetVariables(block.Text).Where(x => ParenthesizedPartRegex().Replace(x, string.Empty).Trim() != variable).ToList();
                string clearBlock = string.Empty;

                if (blockVariables.Count > 0)
                {
                    // GetVariables lowercases its input, so removing a from Dim A, B(3) leaves dim
                    // b(3).
                    clearBlock = $"dim " + string.Join(",", blockVariables);
                }

                block.Text = clearBlock;
            }
        }
    }

    /// <summary>
    /// Create a converted script that can be executed.
    /// </summary>
    /// <param name="inputs">
    /// Name of input values.
    /// </param>
    /// <param name="outputKeys">
    /// Name of output values.
    /// </param>
    /// <returns>
    /// Returns the path to a converted script that can be executed.
    /// </returns>
    public string GenerateExecuteScript(Dictionary<string, object?> inputs, List<object?> outputKeys)
    {
        // Each call adds the IO blocks to _blocks again before the join.
        AddIOParameters(inputs, outputKeys);
        var source = BuildScriptBlocksToString();

        // A random name ending in .vbs, placed first in the source script's folder.
        var tempFileName = Path.GetRandomFileName() + ".vbs";
        var tempFilePath = Path.Combine(Path.GetDirectoryName(_filePathSourceScript) ?? string.Empty, Path.GetFileName(tempFileName));

        if (TryWriteScriptToFile(tempFilePath, source))
        {
            return tempFilePath;
        }

        // The fallback is the bare name, relative to the current directory; this relative path is
        // what the caller receives and later deletes.
        if (TryWriteScriptToFile(tempFileName, source))
        {
            return tempFileName;
        }

        // Both writes failed; the message comes from the localized resources.
        var resourceManager = new ResourceManager(typeof(Resources));
        var message = resourceManager.GetString(nameof(Resources.Activities_ExecuteVBS_CreateScriptError_Exception));
        throw new IOException(message);
    }

    /// <summary>
    /// Matches from the first '(' to the last ')', so b(5) becomes b.
    /// </summary>
    [GeneratedRegex("(?=\\().*(?<=\\))", RegexOptions.IgnoreCase | RegexOptions.Compiled)]
    private static partial Regex ParenthesizedPartRegex();
}
