/*
 * Writes lines through a wrapped TextWriter while keeping LineCount, the number of lines written
 * so far, including line breaks inside a single string.
 */
using System;
using System.IO;

namespace VALVINOR.IO;

internal sealed class LineCountingStringWriter
{
    public LineCountingStringWriter(TextWriter textWriter)
    {
        ArgumentNullException.ThrowIfNull(textWriter);
        _textWriter = textWriter;
    }

    public int LineCount { get; private set; }

    public void WriteLine()
    {
        _textWriter.WriteLine();
        LineCount = checked(LineCount + 1);
    }

    public void WriteLine(string value)
    {
        _textWriter.WriteLine(value);
        // EnumerateLines splits on line breaks, so "a\nb" adds 2 and an empty or null string adds
        // 1; the checked sum throws OverflowException after the text is written.
        LineCount = checked(LineCount + GetLineCount(value));
    }

    private static int GetLineCount(ReadOnlySpan<char> span)
    {
        var lineCount = 0;
        foreach (var _ in span.EnumerateLines())
        {
            lineCount++;
        }

        return lineCount;
    }

    private readonly TextWriter _textWriter;
}
