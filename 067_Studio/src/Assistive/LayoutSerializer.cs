using System.IO;
using AvalonDock;
using AvalonDock.Layout.Serialization;

namespace Studio.Assistive
{
	public interface ILayoutSerializer
	{
		/// <summary>Set while the dock is being reset: the unloading dock manager must not save over the reset.</summary>
		bool IsResettingToDefaultLayout { get; set; }

		void SerializeLayout(DockingManager dockingManager);

		void DeserializeLayout(DockingManager dockingManager);

		void ResetToDefaultLayout();
	}

	/// <summary>
	/// Keeps the project screen's dock layout in %LOCALAPPDATA%\EVVIVIO\Studio\layout.xml. Without that file the
	/// dock keeps the layout its XAML defines, which is what a reset returns to.
	/// </summary>
	public class LayoutSerializer : ILayoutSerializer
	{
		internal static string LayoutFilePath { get; set; } = Path.Combine(
			System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "Studio", "layout.xml");

		public bool IsResettingToDefaultLayout { get; set; }

		public void SerializeLayout(DockingManager dockingManager)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(LayoutFilePath)!);
			new XmlLayoutSerializer(dockingManager).Serialize(LayoutFilePath);
		}

		public void DeserializeLayout(DockingManager dockingManager)
		{
			if (File.Exists(LayoutFilePath))
				new XmlLayoutSerializer(dockingManager).Deserialize(LayoutFilePath);
		}

		public void ResetToDefaultLayout()
		{
			IsResettingToDefaultLayout = true;
			File.Delete(LayoutFilePath);
		}
	}
}
