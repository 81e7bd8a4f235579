using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Studio.ViewModels.WelcomeScreen
{
	public enum StoryItemsSortType
	{
		ByDate,
		ByName,
	}

	public record RecentItem(StoryItemTypes Type, string FullPath, DateTime OpenDateTime);

	/// <summary>
	/// The recently opened scripts and projects, newest first, kept in a JSON file (at most MaxCount, one entry per path).
	/// </summary>
	public class RecentItemsStore
	{
		public const int MaxCount = 30;

		private readonly string _filePath;

		public RecentItemsStore(string? filePath = null)
		{
			_filePath = filePath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "Studio", "recent.json");
		}

		public IReadOnlyList<RecentItem> Load()
		{
			try
			{
				return File.Exists(_filePath)
					? JsonSerializer.Deserialize<List<RecentItem>>(File.ReadAllText(_filePath)) ?? new List<RecentItem>()
					: new List<RecentItem>();
			}
			catch (JsonException)
			{
				return new List<RecentItem>();
			}
		}

		/// <summary>Puts the path first with the given time.</summary>
		public IReadOnlyList<RecentItem> Add(StoryItemTypes type, string fullPath, DateTime openDateTime) =>
			Save(Load().Where(i => !SamePath(i.FullPath, fullPath)).Prepend(new RecentItem(type, fullPath, openDateTime)).Take(MaxCount));

		public IReadOnlyList<RecentItem> Remove(string fullPath) => Save(Load().Where(i => !SamePath(i.FullPath, fullPath)));

		private IReadOnlyList<RecentItem> Save(IEnumerable<RecentItem> items)
		{
			var list = items.ToList();
			Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
			File.WriteAllText(_filePath, JsonSerializer.Serialize(list));
			return list;
		}

		private static bool SamePath(string a, string b) => string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase);

		/// <summary>Items whose name or folder contains the query, in the sort order.</summary>
		public static IEnumerable<RecentItem> Filter(IEnumerable<RecentItem> items, string? query, StoryItemsSortType sortType)
		{
			var found = string.IsNullOrWhiteSpace(query)
				? items
				: items.Where(i => i.FullPath.Contains(query.Trim(), StringComparison.OrdinalIgnoreCase));
			return sortType == StoryItemsSortType.ByName
				? found.OrderBy(i => Path.GetFileName(i.FullPath), StringComparer.CurrentCultureIgnoreCase)
				: found.OrderByDescending(i => i.OpenDateTime);
		}
	}
}
