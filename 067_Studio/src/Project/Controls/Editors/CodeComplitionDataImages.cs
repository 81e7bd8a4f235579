using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Studio.Project.Helpers
{
	/// <summary>The completion list's icon: a square coloured by the symbol kind Roslyn tags the item with, paler when not public.</summary>
	internal partial class CodeComplitionData
	{
		private enum Accessibility
		{
			Public,
			Protected,
			Internal,
			Private,
		}

		private static readonly (string Tag, Color Color)[] KindColors =
		{
			("Keyword", Colors.SteelBlue), ("Namespace", Colors.Gray), ("Class", Colors.DarkOrange), ("Structure", Colors.DarkOrange),
			("Interface", Colors.Teal), ("Enum", Colors.Goldenrod), ("EnumMember", Colors.Goldenrod), ("Delegate", Colors.MediumPurple),
			("Method", Colors.Purple), ("ExtensionMethod", Colors.Purple), ("Property", Colors.DimGray), ("Field", Colors.RoyalBlue),
			("Event", Colors.OrangeRed), ("Local", Colors.SeaGreen), ("Parameter", Colors.SeaGreen), ("Constant", Colors.Black),
		};

		private static ImageSource GetImageByTags(ImmutableArray<string> tags)
		{
			var color = KindColors.FirstOrDefault(k => tags.Contains(k.Tag)).Color;
			if (color == default)
				color = Colors.Gray;
			var brush = new SolidColorBrush(color) { Opacity = GetAccessibility(tags) == Accessibility.Public ? 1.0 : 0.5 };
			var image = new DrawingImage(new GeometryDrawing(brush, null, new RectangleGeometry(new Rect(0, 0, 12, 12))));
			image.Freeze();
			return image;
		}
	}
}
