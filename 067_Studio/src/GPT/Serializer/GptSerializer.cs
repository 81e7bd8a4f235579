using System;
using System.IO;
using System.Text.Json;

namespace Studio.GPT.Serializer
{
	public interface IGptSerializer
	{
		void SetPathEnd(Guid pathEnd);

		void Serialize<T>(T value);
	}

	/// <summary>
	/// Keeps one assistant session as JSON in Folder, in the file named by SetPathEnd (the session's GUID).
	/// </summary>
	public class GptSerializer : IGptSerializer
	{
		private string? _path;

		public string Folder { get; init; } = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "Studio", "GPT");

		public void SetPathEnd(Guid pathEnd) => _path = Path.Combine(Folder, pathEnd + ".json");

		public void Serialize<T>(T value)
		{
			if (_path == null)
				throw new InvalidOperationException("SetPathEnd was not called.");

			Directory.CreateDirectory(Folder);
			File.WriteAllText(_path, JsonSerializer.Serialize(value));
		}
	}
}
