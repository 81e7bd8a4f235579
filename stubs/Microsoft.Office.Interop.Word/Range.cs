// Stands in for Word's Range, ListFormat, Find and Replacement COM objects. A range here is a whole
// story element (body, header, footer, table, cell or paragraph) of a DocumentFormat.OpenXml
// document; Find works paragraph by paragraph and keeps the runs' formatting.
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public class Range
    {
        internal Range(Document document, OpenXmlElement scope)
        {
            Document = document;
            Scope = scope;
        }

        internal Document Document { get; }
        internal OpenXmlElement Scope { get; }

        public Application Application => Document.Application;
        public Paragraphs Paragraphs => new(Document, Scope);
        public Cells Cells => new(Document, Scope);
        public ListFormat ListFormat => new(Document, Scope as W.Paragraph);
        public Find Find => new FindObject(Scope);

        /// <summary>
        /// Word's story text: paragraphs end with '\r', table cells with "\r\a" and rows with "\r\a".
        /// Setting it replaces the range's content.
        /// </summary>
        public string Text
        {
            get => Scope is W.Paragraph paragraph ? TextOf(paragraph) + "\r" : StoryText(Scope);
            set => Fill(Scope, value);
        }

        public void Delete() => Fill(Scope, string.Empty);

        public void InsertAfter(string Text)
        {
            var lines = SplitLines(Text);
            var last = Scope as W.Paragraph ?? Scope.Descendants<W.Paragraph>().Last();
            var runProperties = last.Elements<W.Run>().LastOrDefault()?.RunProperties;
            last.AppendChild(NewRun(runProperties, lines[0]));
            foreach (var line in lines.Skip(1))
                last = last.InsertAfterSelf(NewParagraph(last.ParagraphProperties, runProperties, line));
        }

        internal static string TextOf(W.Paragraph paragraph) => string.Concat(paragraph.Descendants().Select(e => e switch
        {
            W.Text text => text.Text,
            W.TabChar => "\t",
            W.Break => "\v",
            _ => string.Empty,
        }));

        private static string StoryText(OpenXmlElement container) => string.Concat(container.Elements().Select(e => e switch
        {
            W.Paragraph paragraph => TextOf(paragraph) + "\r",
            W.Table table => string.Concat(table.Elements<W.TableRow>().Select(row =>
                string.Concat(row.Elements<W.TableCell>().Select(cell => StoryText(cell).TrimEnd('\r') + "\r\a")) + "\r\a")),
            W.SdtBlock block when block.SdtContentBlock is { } content => StoryText(content),
            _ => string.Empty,
        }));

        /// <summary> Replaces the content with the text, one paragraph per line, in the first paragraph's formatting. </summary>
        internal static void Fill(OpenXmlElement scope, string text)
        {
            var first = scope.Descendants<W.Paragraph>().FirstOrDefault();
            var paragraphProperties = first?.ParagraphProperties;
            var runProperties = first?.Descendants<W.RunProperties>().FirstOrDefault();
            var paragraphs = SplitLines(text).Select(line => NewParagraph(paragraphProperties, runProperties, line)).ToList();
            foreach (var element in scope.Elements().Where(e => e is not (W.SectionProperties or W.TableCellProperties)).ToList())
                element.Remove();
            var sectionProperties = scope.GetFirstChild<W.SectionProperties>();
            foreach (var paragraph in paragraphs)
            {
                if (sectionProperties is null)
                    scope.AppendChild(paragraph);
                else
                    sectionProperties.InsertBeforeSelf(paragraph);
            }
        }

        private static string[] SplitLines(string text) => (text ?? string.Empty).Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

        private static W.Paragraph NewParagraph(OpenXmlElement paragraphProperties, OpenXmlElement runProperties, string text)
        {
            var paragraph = new W.Paragraph(NewRun(runProperties, text));
            if (paragraphProperties is not null)
                paragraph.PrependChild(paragraphProperties.CloneNode(true));
            return paragraph;
        }

        private static W.Run NewRun(OpenXmlElement runProperties, string text)
        {
            var run = new W.Run(new W.Text(text) { Space = SpaceProcessingModeValues.Preserve });
            if (runProperties is not null)
                run.PrependChild(runProperties.CloneNode(true));
            return run;
        }
    }

    public class ListFormat
    {
        private readonly Document _document;
        private readonly W.Paragraph _paragraph;

        internal ListFormat(Document document, W.Paragraph paragraph)
        {
            _document = document;
            _paragraph = paragraph;
        }

        private W.NumberingProperties Numbering =>
            _paragraph?.ParagraphProperties?.NumberingProperties is { NumberingId.Val.Value: > 0 } numbering ? numbering : null;

        /// <summary> Not null when the paragraph is a list item. </summary>
        public object List => Numbering;

        /// <summary> The item's number or bullet as Word shows it, such as "1." or "a)"; empty outside lists. </summary>
        public string ListString
        {
            get
            {
                if (Numbering is not { } numbering)
                    return string.Empty;
                int numId = numbering.NumberingId.Val.Value;
                var definitions = _document.Package.MainDocumentPart.NumberingDefinitionsPart?.Numbering;
                var abstractId = definitions?.Elements<W.NumberingInstance>().FirstOrDefault(n => n.NumberID?.Value == numId)?.AbstractNumId?.Val?.Value;
                var levels = definitions?.Elements<W.AbstractNum>().FirstOrDefault(a => a.AbstractNumberId?.Value == abstractId)?.Elements<W.Level>().ToList();
                if (levels is null)
                    return string.Empty;

                W.Level Level(int index) => levels.FirstOrDefault(l => l.LevelIndex?.Value == index);
                var counters = new int[9];
                foreach (var paragraph in _document.Body.Descendants<W.Paragraph>())
                {
                    var item = paragraph.ParagraphProperties?.NumberingProperties;
                    if (item?.NumberingId?.Val?.Value != numId)
                        continue;
                    int level = item.NumberingLevelReference?.Val?.Value ?? 0;
                    counters[level] = counters[level] == 0 ? Level(level)?.StartNumberingValue?.Val?.Value ?? 1 : counters[level] + 1;
                    Array.Clear(counters, level + 1, 8 - level);
                    if (paragraph != _paragraph)
                        continue;

                    var text = Level(level)?.LevelText?.Val?.Value ?? string.Empty;
                    if (Level(level)?.NumberingFormat?.Val?.Value == W.NumberFormatValues.Bullet)
                        return text;
                    for (int i = 0; i <= level; i++)
                        text = text.Replace("%" + (i + 1), Format(counters[i], Level(i)?.NumberingFormat?.Val?.Value));
                    return text;
                }
                return string.Empty;
            }
        }

        private static string Format(int number, W.NumberFormatValues? format) =>
            format == W.NumberFormatValues.LowerLetter ? ((char)('a' + (number - 1) % 26)).ToString()
            : format == W.NumberFormatValues.UpperLetter ? ((char)('A' + (number - 1) % 26)).ToString()
            : number.ToString();
    }

    public class Replacement
    {
        public string Text { get; set; } = string.Empty;
        public void ClearFormatting() { }
    }

    /// <summary> A COM interface as in Word's interop, so that callers may leave out arguments and "ref". </summary>
    [ComImport, Guid("000209B0-0000-0000-C000-000000000046")]
    public interface Find
    {
        string Text { get; set; }
        bool MatchCase { get; set; }
        bool MatchWildcards { get; set; }
        Replacement Replacement { get; }
        void ClearFormatting();

        bool Execute([Optional] ref object FindText, [Optional] ref object MatchCase, [Optional] ref object MatchWholeWord,
            [Optional] ref object MatchWildcards, [Optional] ref object MatchSoundsLike, [Optional] ref object MatchAllWordForms,
            [Optional] ref object Forward, [Optional] ref object Wrap, [Optional] ref object Format, [Optional] ref object ReplaceWith,
            [Optional] ref object Replace, [Optional] ref object MatchKashida, [Optional] ref object MatchDiacritics,
            [Optional] ref object MatchAlefHamza, [Optional] ref object MatchControl);
    }

    internal sealed class FindObject : Find
    {
        private readonly OpenXmlElement _scope;
        internal FindObject(OpenXmlElement scope) => _scope = scope;

        public string Text { get; set; } = string.Empty;
        public bool MatchCase { get; set; }
        public bool MatchWildcards { get; set; }
        public Replacement Replacement { get; } = new();
        public void ClearFormatting() { }

        /// <summary>
        /// Finds (and with Replace, replaces) in the whole range. Word's wildcards are turned into a
        /// regular expression; a wildcard search is always case-sensitive, as in Word.
        /// </summary>
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
            ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics, ref object MatchAlefHamza,
            ref object MatchControl)
        {
            static bool Given(object value) => value is not (null or Missing);
            if (Given(FindText)) Text = FindText.ToString();
            if (Given(MatchCase)) this.MatchCase = Convert.ToBoolean(MatchCase);
            if (Given(MatchWildcards)) this.MatchWildcards = Convert.ToBoolean(MatchWildcards);
            if (Given(ReplaceWith)) Replacement.Text = ReplaceWith.ToString();
            var replace = Given(Replace) ? (WdReplace)Convert.ToInt32(Replace) : WdReplace.wdReplaceNone;

            var regex = new Regex(this.MatchWildcards ? WildcardPattern(Text) : Regex.Escape(Text),
                this.MatchCase || this.MatchWildcards ? RegexOptions.None : RegexOptions.IgnoreCase);
            var replacement = Replacement.Text.Replace("$", "$$");
            if (this.MatchWildcards)
                replacement = Regex.Replace(replacement, @"\\(\d)", "$${$1}");

            var found = false;
            var paragraphs = _scope is W.Paragraph one ? new List<W.Paragraph> { one } : _scope.Descendants<W.Paragraph>().ToList();
            foreach (var paragraph in paragraphs)
            {
                found |= ReplaceIn(paragraph, regex, replace == WdReplace.wdReplaceNone ? null : replacement, replace == WdReplace.wdReplaceAll);
                if (found && replace != WdReplace.wdReplaceAll)
                    break;
            }
            return found;
        }

        private static bool ReplaceIn(W.Paragraph paragraph, Regex regex, string replacement, bool all)
        {
            var texts = paragraph.Descendants<W.Text>().ToList();
            var matches = regex.Matches(string.Concat(texts.Select(t => t.Text))).Where(m => m.Length > 0).Take(all ? int.MaxValue : 1).ToList();
            if (replacement is null || matches.Count == 0)
                return matches.Count > 0;

            // From the last match back, so the offsets of earlier matches stay valid. The new text
            // goes into the run where the match starts; the rest of the match is cut from the runs.
            foreach (var match in Enumerable.Reverse(matches))
            {
                var value = match.Result(replacement);
                int position = 0;
                foreach (var text in texts)
                {
                    int length = text.Text.Length;
                    int from = Math.Max(match.Index - position, 0), to = Math.Min(match.Index + match.Length - position, length);
                    if (from < to)
                    {
                        text.Text = text.Text[..from] + value + text.Text[to..];
                        text.Space = SpaceProcessingModeValues.Preserve;
                        value = string.Empty;
                    }
                    position += length;
                    if (position >= match.Index + match.Length)
                        break;
                }
            }
            return true;
        }

        /// <summary> Word's wildcards: ? * @ &lt; &gt; [!...] {n,m} (groups) and \ before a literal. </summary>
        private static string WildcardPattern(string pattern)
        {
            var result = new StringBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                result.Append(c switch
                {
                    '\\' when i + 1 < pattern.Length => Regex.Escape(pattern[++i].ToString()),
                    '?' => ".",
                    '*' => ".*?",
                    '@' => "+",
                    '<' => @"\b(?=\w)",
                    '>' => @"\b(?<=\w)",
                    '!' when i > 0 && pattern[i - 1] == '[' => "^",
                    '[' or ']' or '(' or ')' or '{' or '}' => c.ToString(),
                    _ => Regex.Escape(c.ToString()),
                });
            }
            return result.ToString();
        }
    }
}
