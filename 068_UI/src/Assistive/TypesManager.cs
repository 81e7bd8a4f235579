using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace UI.Assistive;

/// <summary>
/// The types offered in type pickers: the placeholder row that opens the type browser, the common types
/// (a new variable's Object among them, since a picker opens the browser only when switching from a shown type),
/// and the types the user added through it.
/// </summary>
public static class TypesManager
{
    /// <summary>The placeholder row first, the common types, then the user's types in the order they were added.</summary>
    public static ObservableCollection<TypeItem> Items { get; } = new()
    {
        Placeholders.NewItem,
        new(typeof(object)), new(typeof(string)), new(typeof(int)), new(typeof(long)), new(typeof(double)), new(typeof(bool)), new(typeof(DateTime))
    };

    public static class Placeholders
    {
        /// <summary>The row that opens the type browser.</summary>
        public static readonly TypeItem NewItem = new(null);
    }

    public static TypeItem? FindType(Type? type) => Items.FirstOrDefault(t => t != Placeholders.NewItem && t.Type == type);

    public static TypeItem AddUserType(Type type)
    {
        var item = new TypeItem(type);
        Items.Add(item);
        return item;
    }
}

/// <summary>A type picker row: the type (null for the placeholder, shown as "…") and the name shown.</summary>
public sealed record TypeItem(Type? Type)
{
    public string Title => Type?.Name ?? "…";
}

/// <summary>XAML source of a type picker's rows: {assistive:TypesManagerBindable} gives TypesManager.Items.</summary>
public class TypesManagerBindable : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider) => TypesManager.Items;
}
