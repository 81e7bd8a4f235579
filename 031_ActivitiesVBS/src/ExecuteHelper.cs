/*
 * Runs a VBScript file through cscript and turns its printed output into typed values. ExecuteVBS
 * starts the process and copies its standard output into memory while polling for exit, timeout
 * and cancellation. It then decodes those bytes with the OEM code page and sets the error code
 * from an {Error=0} marker. DecodeOutput takes that text and the expected keys and finds lines of
 * the form key=value. It passes each value to CastOutputValue, which goes through GetItems for
 * bracketed lists and falls back to CastNumberValue; the syntax it reads (quoted strings, !0/!1
 * flags, [a; b] lists) is the one VBScript's output block prints.
 */
namespace Activities.VBS;

using VALVINOR.Core.Extensions;
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

/// <summary>
/// <see cref="ExecuteHelper"/> is the object that provides functionality for running vbs script.
/// </summary>
public static partial class ExecuteHelper
{
    private const string ScriptExecutor = "cscript";

    private const char Delimiter = '=';

    private const char DelemiterCollectionItems = ';';

    private const char FlagKey = '!';

    private const string FlagFalse = "!0";

    /// <summary>
    /// Upper limit of bytes that GetStringFromStream decodes in its single Read call.
    /// </summary>
    private const int SizeBuffer = 65535;

    /// <summary>
    /// Poll interval in milliseconds for the wait loop in ExecuteVBS; each tick is also taken off
    /// the remaining timeout.
    /// </summary>
    private const int TickDelay = 100;

    /// <summary>
    /// The method decodes the result, converting it into recognizable types.
    /// </summary>
    /// <param name="output">
    /// Output string VBS script.
    /// </param>
    /// <param name="keys">
    /// Output keys.
    /// </param>
    /// <returns>
    /// A Dictionary output key val.
    /// </returns>
    public static Dictionary<string, object?> DecodeOutput(string output, List<object?>? keys)
    {
        var resultDict = new Dictionary<string, object?>();

        if (keys != null)
        {
            // Every distinct non-empty string key starts as null, so a key the script never
            // prints, or prints with an empty value, stays null in the result.
            InitializeOutputDictionary(keys, resultDict);

            if (string.IsNullOrEmpty(output))
            {
                return resultDict;
            }

            // Trimming removes the '\r' left behind by splitting Windows line endings on '\n', as
            // well as surrounding spaces.
            var lines = output.Split('\n').Select(x => x.Trim()).ToList();
            foreach (var line in lines)
            {
                // Takes the first key, in insertion order and ignoring case, that the line starts
                // with; lines that match no key are skipped.
                var currentKey = resultDict.Keys.FirstOrDefault(key => line.StartsWith(key, StringComparison.InvariantCultureIgnoreCase));
                if (currentKey != null)
                {
                    var result = line.Split(Delimiter);
                    // Everything after the first '=' is rejoined, so the line x='a=b' splits into
                    // x, 'a and b' and the value is rebuilt as 'a=b'.
                    var value = string.Join(Delimiter.ToString(), result.Skip(1));

                    // An empty value, as in the line x=, keeps the null set at initialisation and
                    // keeps CastOutputValue from indexing an empty string.
                    if (!string.IsNullOrEmpty(value))
                    {
                        resultDict[currentKey] = CastOutputValue(value);
                    }
                }
            }
        }

        return resultDict;
    }

    /// <summary>
    /// Distinct runs before the string filter, so a repeated key is added once and null or
    /// non-string keys are dropped. Keys that differ only in case stay as separate entries because
    /// the dictionary compares with case.
    /// </summary>
    private static void InitializeOutputDictionary(List<object?>? keys, Dictionary<string, object?> outputDict)
    {
        if (keys == null)
        {
            return;
        }

        var distinctStringKeys = keys.Distinct()
                                     .Where(key => key is string)
                                     .Cast<string>();

        foreach (var key in distinctStringKeys)
        {
            if (!string.IsNullOrEmpty(key))
            {
                outputDict.Add(key, null); 
            }
        }
    }

    /// <summary>
    /// Chooses the type from the first character of the value, which DecodeOutput guarantees
    /// exists.
    /// </summary>
    private static object? CastOutputValue(string? valueString)
    {
        switch (valueString[0])
        {
            case '\'':
                // Strips the outer quotes and turns the placeholder VBSTemplates.NewLineKey back
                // into Environment.NewLine.
                return valueString.Trim('\'').Replace(VBSTemplates.NewLineKey, Environment.NewLine);
            // '!0' is the false flag; any other value starting with '!', such as '!1', is true.
            case FlagKey when valueString == FlagFalse:
                return false;
            case FlagKey:
                return true;
            case '[':
                // For [1; 'a;b'; 2.5] the brackets are trimmed and GetItems yields 1, 'a;b' and
                // 2.5. Each of these is cast again, giving a list of 1, "a;b" and 2.5.
                var collectionString = valueString.Trim(new[] { '[', ']' });
                var itemArrays = new List<object>();
                var items = GetItems(collectionString);
                
                foreach (var item in items)
                {    
                    itemArrays.Add(CastOutputValue(item));
                }
                return itemArrays;
            default:
                return CastNumberValue(valueString);
        }
    }

    /// <summary>
    /// Splits a list body on ';' outside single-quoted items. A backslash makes the next character
    /// literal and is itself dropped, so an escaped quote doesn't toggle string mode. Unescaped
    /// quotes are kept in the item so CastOutputValue still sees a string. The final remainder is
    /// added only if non-empty, so the empty body from [] gives no items.
    /// </summary>
    private static List<string> GetItems(string collectionSourceString)
    {
        var items = new List<string>();
        var currentItemBuilder = new StringBuilder();
        var isCollectionItemIsString = false;
        var isEscapeCharacter = false;

        foreach (var c in collectionSourceString)
        {
            if (isEscapeCharacter)
            {
                isEscapeCharacter = false;
                currentItemBuilder.Append(c);
                continue;
            }

            if (c == '\\')
            {
                isEscapeCharacter = true;
                continue;
            }

            if (c == '\'')
            {
                isCollectionItemIsString = !isCollectionItemIsString;
            }

            if (c == DelemiterCollectionItems && !isCollectionItemIsString)
            {
                items.Add(currentItemBuilder.ToString().Trim());
                currentItemBuilder.Clear();
                continue;
            }

            currentItemBuilder.Append(c);
        }

        var result = currentItemBuilder.ToString().Trim();

        if (!string.IsNullOrEmpty(result))
        {
            items.Add(result);
        }
        return items;
    }

    /// <summary>
    /// Both ',' and '.' count as the decimal mark: '3,5' becomes the double 3.5, '42' becomes an
    /// int, and text with two or more marks, such as '1.2.3', gives null. Text that int.Parse can't
    /// read, such as a number past int.MaxValue, throws to the caller.
    /// </summary>
    private static object? CastNumberValue(string? valueString)
    {
        valueString = valueString.Replace(",", ".");
        var numberSplitStrings = valueString.Split('.');
        
        if (numberSplitStrings.Length == 1)
        {
            return int.Parse(numberSplitStrings[0]);
        }

        if (numberSplitStrings.Length == 2)
        {
            return double.Parse(valueString, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        return null;
    }

    /// <summary>
    /// Execute executing vb script.
    /// </summary>
    /// <param name="filePath">
    /// Full path to vbs source script file.
    /// </param>
    /// <param name="workingDirectoryPath">
    /// The path to the application's working directory.
    /// </param>
    /// <param name="timeOutSecond">
    /// The timeount for the execution of the script.
    /// </param>
    /// <returns>
    /// A StandardOut of vbs script and Error Code.
    /// </returns>
    public static (string StdOut, int ErrorCode) ExecuteVBS(string filePath, string workingDirectoryPath, CancellationToken cancellationToken, int timeOutSecond = 0)
    {
        var proc = new Process();
        // The same encoding is later passed to GetStringFromStream, which decodes the raw bytes
        // copied from the base stream.
        var oemEncoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
        proc.StartInfo.StandardOutputEncoding = oemEncoding;
        // UseShellExecute must be false for standard output to be redirected.
        proc.StartInfo.UseShellExecute = false;
        proc.StartInfo.RedirectStandardOutput = true;
        proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        proc.StartInfo.CreateNoWindow = true;
        // Only the directory part is used; the activity passes the source script's path here, so
        // the script runs in that script's folder.
        proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(workingDirectoryPath);
        proc.StartInfo.FileName = ScriptExecutor;
        // The path is quoted so that one containing spaces stays a single argument.
        proc.StartInfo.Arguments = "\"" + filePath + "\" /U /b /nologo";
        proc.Start();

        try
        {
            // A timeout of 5 gives 5000 ms, or 50 ticks. Zero or a negative value gives
            // int.MaxValue ms, which in effect means no limit.
            var remainingTime = timeOutSecond > 0 ? timeOutSecond * 1000 : int.MaxValue;
            var outputBuffer = new MemoryStream();
            // Copying starts before the wait loop so the pipe keeps draining; otherwise a script
            // that filled the pipe buffer would block on writing and never exit.
            var readTask = proc.StandardOutput.BaseStream.CopyToAsync(outputBuffer);

            while (remainingTime > 0 && !proc.HasExited)
            {
                Thread.Sleep(TickDelay);
                remainingTime -= TickDelay;

                if (cancellationToken.IsCancellationRequested)
                {
                    // Throws OperationCanceledException; the finally below still stops the
                    // process.
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }

            int errorCode = 0;
            // On a timeout the script is stopped here, so its output pipe closes and the read
            // below ends.
            if (!proc.HasExited)
            {
                proc.Kill();
            }

            // Waits until the pipe closes after exit or kill, so the buffer holds all the copied
            // output.
            readTask.GetAwaiter().GetResult();
            var stdOut = GetStringFromStream(outputBuffer, oemEncoding);

            // errorCode stays 0 only if the output contains a newline followed by {Error=0},
            // matched without case. The generated script prints this marker with Err.Number, so
            // any other number, or a missing marker, gives 1.
            if (!NoInternalErrorRegexGenerate().Match(stdOut).Success)
            {
                errorCode = 1;
            }

            return (stdOut, errorCode);
        }
        finally
        {
            // Kill also covers cancellation, where the script is still running.
            proc.Kill();
        }
    }

    /// <summary>
    /// Gets the string from stream.
    /// </summary>
    /// <param name="stream">The stream.</param>
    /// <param name="encoding">The encoding.</param>
    /// <returns>
    /// A string.
    /// </returns>
    public static string GetStringFromStream(Stream stream, Encoding encoding)
    {
        // The stream is read from its start and its position is restored afterwards, so the
        // MemoryStream, left at its end by the copy, still decodes from the first byte.
        var memoryPosition = 0L;

        if (stream.CanSeek)
        {
            memoryPosition = stream.Position;
            stream.Position = 0;
        }

        try
        {
            var byteArray = new byte[SizeBuffer];
            var countBytes = stream.Read(byteArray, 0, SizeBuffer);
            // At most SizeBuffer bytes come from one Read; a null encoding gives an empty string.
            return encoding?.GetString(byteArray[..countBytes]) ?? string.Empty;
        }
        finally
        {
            if (stream.CanSeek)
            {
                stream.Position = memoryPosition;
            }
        }
    }

    /// <summary>
    /// Matches the literal text {Error=0} after a newline; the braces don't form a valid
    /// quantifier, so the engine treats them as plain characters.
    /// </summary>
    [GeneratedRegex("\\n{Error=0}", RegexOptions.IgnoreCase | RegexOptions.Compiled)]
    private static partial Regex NoInternalErrorRegexGenerate();
}
