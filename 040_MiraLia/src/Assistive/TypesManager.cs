// UI.Assistive.TypesManager belongs to 068 (assembly UI), where it is missing; the converter window's
// type column needs it, so it stands here with the members 040 calls.
namespace UI.Assistive;

/// <summary>
/// The types offered in type pickers: the placeholder row that opens the type browser, and the types
/// the user added through it.
/// </summary>
public static class TypesManager
{
    private static readonly List<TypeItem> _userTypes = new();

    public static class Placeholders
    {
        /// <summary>The row that opens the type browser.</summary>
        public static readonly TypeItem NewItem = new(null);
    }

    public static TypeItem? FindType(Type? type) => _userTypes.FirstOrDefault(t => t.Type == type);

    public static TypeItem AddUserType(Type type)
    {
        var item = new TypeItem(type);
        _userTypes.Add(item);
        return item;
    }
}

public sealed record TypeItem(Type? Type);
