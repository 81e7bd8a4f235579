using System;
using System.Linq;
using System.Text.RegularExpressions;
using ICSharpCode.AvalonEdit;

namespace Studio.Views.GPT.Assistant;

public delegate void HighLightingErrorEventHandler(object sender, string message);

/// <summary>
/// The assistant's sample-text editor. AvalonEdit cannot highlight a rule that matches 0 characters
/// (it would loop forever), so each redraw or text change checks the rules against the text and
/// reports such a rule through OnHighLightingError.
/// </summary>
public class RegExTextEditor : TextEditor
{
    public event HighLightingErrorEventHandler? OnHighLightingError;

    public RegExTextEditor()
    {
        TextArea.TextView.VisualLinesChanged += (_, _) => CheckRules();
        TextChanged += (_, _) => CheckRules();
    }

    private void CheckRules()
    {
        var rules = SyntaxHighlighting?.MainRuleSet.Rules;
        if (rules == null)
            return;

        var emptyMatch = rules.FirstOrDefault(rule => rule.Regex != null
            && rule.Regex.Matches(Text ?? string.Empty).Any(match => match.Length == 0));
        if (emptyMatch != null)
            OnHighLightingError?.Invoke(this,
                $"A highlighting rule matched 0 characters, which would cause an endless loop: {emptyMatch.Regex}");
    }
}
