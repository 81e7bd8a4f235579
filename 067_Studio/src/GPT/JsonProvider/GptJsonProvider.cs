using System.Text.Json;

namespace Studio.GPT.JsonProvider
{
	public interface IGptJsonProvider
	{
		T? FromAnswer<T>(string answer);
	}

	/// <summary>
	/// Reads the JSON object a GPT answer carries: the text between the first '{' and the last '}',
	/// so code fences or words around it are skipped. Null when the answer holds no readable object.
	/// </summary>
	public class GptJsonProvider : IGptJsonProvider
	{
		private static readonly JsonSerializerOptions Options = new() { PropertyNameCaseInsensitive = true };

		public T? FromAnswer<T>(string answer)
		{
			int start = answer.IndexOf('{');
			int end = answer.LastIndexOf('}');
			if (start < 0 || end < start)
				return default;

			try
			{
				return JsonSerializer.Deserialize<T>(answer.Substring(start, end - start + 1), Options);
			}
			catch (JsonException)
			{
				return default;
			}
		}
	}
}
