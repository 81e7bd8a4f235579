using System.Reactive;
using ReactiveUI;
using Studio.GPT;
using static ChatGPT.ChatGPTModels;

namespace Studio.ViewModels.GPT
{
	/// <summary>The GPT connection dialog: edits a copy of the configuration, which SaveConfigurationCommand applies and saves.</summary>
	public class GptConnectionConfigurationViewModel : ReactiveObject
	{
		private readonly GptEngineConfigurator _configurator;
		private GptType _type;
		private string _url;
		private string _apiKey;
		private int _timeoutMs;
		private Model _model;

		public GptConnectionConfigurationViewModel() : this(GptEngineConfigurator.Instance)
		{
		}

		public GptConnectionConfigurationViewModel(GptEngineConfigurator configurator)
		{
			_configurator = configurator;
			var configuration = configurator.Configuration;
			_type = configuration.Type;
			_url = configuration.Url;
			_apiKey = configuration.ApiKey;
			_timeoutMs = configuration.TimeoutMs;
			_model = configuration.Model;

			SaveConfigurationCommand = ReactiveCommand.Create(() => _configurator.Apply(new GptConnectionConfiguration
			{
				Type = Type,
				Url = Url,
				ApiKey = ApiKey,
				TimeoutMs = TimeoutMs,
				Model = Model,
			}));
		}

		public GptType Type
		{
			get => _type;
			set => this.RaiseAndSetIfChanged(ref _type, value);
		}

		public string Url
		{
			get => _url;
			set => this.RaiseAndSetIfChanged(ref _url, value);
		}

		public string ApiKey
		{
			get => _apiKey;
			set => this.RaiseAndSetIfChanged(ref _apiKey, value);
		}

		public int TimeoutMs
		{
			get => _timeoutMs;
			set => this.RaiseAndSetIfChanged(ref _timeoutMs, value);
		}

		public Model Model
		{
			get => _model;
			set => this.RaiseAndSetIfChanged(ref _model, value);
		}

		public ReactiveCommand<Unit, Unit> SaveConfigurationCommand { get; }
	}
}
