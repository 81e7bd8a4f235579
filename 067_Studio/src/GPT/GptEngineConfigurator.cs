using System;
using System.IO;
using System.Text.Json;
using ChatGPT;
using EVVIVIO.GPT.Engine;
using GPT.Core;
using static ChatGPT.ChatGPTModels;

namespace Studio.GPT
{
	public enum GptType
	{
		OpenAi,
		EvvivioGpt,
	}

	/// <summary>The GPT connection the user configured (saved as JSON beside the other Studio settings).</summary>
	public class GptConnectionConfiguration
	{
		public GptType Type { get; set; } = GptType.OpenAi;

		/// <summary>Address of the EVVIVIO GPT server.</summary>
		public string Url { get; set; } = string.Empty;

		public string ApiKey { get; set; } = string.Empty;

		public int TimeoutMs { get; set; } = 60000;

		public Model Model { get; set; } = Model.Gpt_4;
	}

	/// <summary>
	/// Holds the GPT configuration and gives the engine it names: OpenAI's ChatGPT for OpenAi, the EVVIVIO GPT server
	/// (an OpenAI-compatible API at Url) for EvvivioGpt; null while no API key is set.
	/// </summary>
	public class GptEngineConfigurator : IGptEngineProvider
	{
		private static readonly string FilePath = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "Studio", "gpt.json");

		private ISmartEngine? _engine;

		public static GptEngineConfigurator Instance { get; } = new(Load());

		public GptEngineConfigurator(GptConnectionConfiguration configuration) => Configuration = configuration;

		public GptConnectionConfiguration Configuration { get; private set; }

		public ISmartEngine Engine => _engine ??= Create(Configuration);

		public void Apply(GptConnectionConfiguration configuration)
		{
			Configuration = configuration;
			_engine = null;
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(configuration));
		}

		internal static ISmartEngine? Create(GptConnectionConfiguration configuration)
		{
			if (string.IsNullOrEmpty(configuration.ApiKey))
				return null;

			if (configuration.Type == GptType.OpenAi)
				return new ChatGPTEngine(configuration.ApiKey, configuration.Model);

			PIXGPTEngine.BaseDomain = string.IsNullOrEmpty(configuration.Url) ? PIXGPTEngine.BaseDomain : configuration.Url;
			return new PIXGPTEngine(configuration.ApiKey, configuration.Model.EnumToString());
		}

		private static GptConnectionConfiguration Load()
		{
			try
			{
				return File.Exists(FilePath)
					? JsonSerializer.Deserialize<GptConnectionConfiguration>(File.ReadAllText(FilePath)) ?? new()
					: new();
			}
			catch (JsonException)
			{
				return new();
			}
		}
	}
}
