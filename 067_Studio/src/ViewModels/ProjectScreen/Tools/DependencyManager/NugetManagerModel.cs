using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NuGet.Protocol.Core.Types;

namespace Studio.Models.DTO
{
	/// <summary>A package of the NuGet manager's list: its search metadata and its icon.</summary>
	public class NugetManagerModel
	{
		public NugetManagerModel(IPackageSearchMetadata metadata, byte[]? icon)
		{
			Id = metadata.Identity.Id;
			Title = string.IsNullOrEmpty(metadata.Title) ? Id : metadata.Title;
			Version = metadata.Identity.Version.ToNormalizedString();
			Description = metadata.Summary ?? metadata.Description;
			Icon = ToImage(icon);
		}

		public string Id { get; }

		public string Title { get; }

		public string Version { get; }

		public string? Description { get; }

		public ImageSource? Icon { get; }

		public override string ToString() => Title;

		private static ImageSource? ToImage(byte[]? bytes)
		{
			if (bytes == null)
				return null;
			try
			{
				var image = new BitmapImage();
				image.BeginInit();
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.StreamSource = new MemoryStream(bytes);
				image.EndInit();
				image.Freeze();
				return image;
			}
			catch (NotSupportedException)
			{
				return null;
			}
		}
	}
}
