using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace UI.Controls;

/// <summary>
/// An editable ComboBox whose drop-down lists only the items containing the typed text (case-insensitive).
/// </summary>
public class FilteredComboBox : ComboBox
{
    public FilteredComboBox()
    {
        IsEditable = true;
        IsTextSearchEnabled = false;
        AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
    }

    private void OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // Text set by choosing an item keeps the full list.
        if (SelectedItem is not null && Equals(SelectedItem.ToString(), Text))
        {
            Items.Filter = null;
            return;
        }

        var text = Text;
        Items.Filter = string.IsNullOrEmpty(text)
            ? null
            : item => item?.ToString()?.Contains(text, StringComparison.OrdinalIgnoreCase) == true;
        if (IsKeyboardFocusWithin && !Items.IsEmpty) IsDropDownOpen = true;
    }
}
