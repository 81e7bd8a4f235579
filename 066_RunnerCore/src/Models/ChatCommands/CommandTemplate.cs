using Runner.Core.Settings;

namespace Runner.Core.Models.ChatCommands;

/// <summary>
/// Pairs one trigger text with the language whose answers it selects and the way it is matched
/// (CommandTemplateType).
/// </summary>
public sealed class CommandTemplate
{
    /// <summary>
    /// Шаблон команды
    /// </summary>
    /// <param name="text">Текст комманды</param>
    /// <param name="language">Язык</param>
    /// <param name="commandTemplateType">Тип шаблона</param>
    public CommandTemplate(string text, Language language = global::Runner.Core.Settings.Language.English, CommandTemplateType commandTemplateType = CommandTemplateType.CharactersChain)
    {
        Text = text;
        Language = language;
        Type = commandTemplateType;
    }

    public string Text { get; }
    
    /// <summary>
    /// Nullable in the property, but the constructor always assigns a value, so it is never null
    /// here.
    /// </summary>
    public Language? Language { get; }
    
    public CommandTemplateType? Type { get; }

    /// <summary>
    /// Распарсивание слов из одного вида в List<CommandTemplate>
    /// </summary>
    /// <param name="words">Слова</param>
    /// <param name="language">Язык</param>
    /// <param name="type">Тип шаблона</param>
    public static List<CommandTemplate> CreateTemplates(IEnumerable<string> words, Language language, CommandTemplateType type)
    {
        var result = new List<CommandTemplate>();

        // One template per array element; duplicates are kept as separate entries and an empty
        // array gives an empty list.
        foreach (var word in words)
        {
            result.Add(new CommandTemplate(word, language, type));
        }

        return result;
    }
}
