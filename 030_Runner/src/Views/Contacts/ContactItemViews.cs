using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Runner.Converters;

namespace Runner.Views.Contacts
{
    /// <summary>
    /// One row of the contact list (the item templates MainWindow.axaml names): the contact's round icon and its
    /// display name, bound to the row's contact view model.
    /// </summary>
    public class ContactItemView : UserControl
    {
        private static readonly IValueConverter IconConverter =
            new FuncValueConverter<byte[], Avalonia.Media.IImage>(bytes => bytes is { Length: > 0 } ? BitmapExtension.ConvertByteArrayToBitmap(bytes) : null);

        public ContactItemView()
        {
            var icon = new Image { Width = 40, Height = 40, Margin = new Thickness(16, 8, 12, 8), Clip = new EllipseGeometry(new Rect(0, 0, 40, 40)) };
            icon.Bind(Image.SourceProperty, new Binding("ContactIcon") { Converter = IconConverter });
            var name = new TextBlock { VerticalAlignment = VerticalAlignment.Center, FontSize = 14, FontWeight = FontWeight.SemiBold, TextTrimming = TextTrimming.CharacterEllipsis };
            name.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
            Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { icon, name } };
        }
    }
}

namespace Runner.Views.Contacts.Runner
{
    public class RunnerContactView : ContactItemView { }
}

namespace Runner.Views.Contacts.Custom
{
    public class CustomContactView : ContactItemView { }
}

namespace Runner.Views.Contacts.Connections
{
    public class MasterConnectionContactView : ContactItemView { }
}

namespace Runner.Views.Contacts.Tasks
{
    public class LocalTaskContactView : ContactItemView { }

    public class MasterTaskContactView : ContactItemView { }
}

namespace Runner.Views.Contacts.Impacts
{
    public class MasterTaskImpactContactView : ContactItemView { }
}
