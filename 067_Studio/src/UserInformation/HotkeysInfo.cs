using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Studio.UserInformation
{
	/// <summary>The hotkeys reference: a window showing the hotkeys picture, sized to it.</summary>
	public class HotkeysInfo : Window
	{
		public HotkeysInfo()
		{
			SizeToContent = SizeToContent.WidthAndHeight;
			ResizeMode = ResizeMode.NoResize;
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
			Content = new Image
			{
				Source = LocalizationUI.Images.HotKeys.ToWpfBitmap(),
				Stretch = Stretch.None,
			};
		}
	}
}
