using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using EVVIVIO.GPT.Engine;
using EVVIVIO.GPT.Engine.Core.Models.Chat;
using GPT.Core;
using GPT.Core.Models;
using ReactiveUI;
using Splat;
using Studio.GPT;
using Studio.GPT.JsonProvider;
using Studio.GPT.Serializer;
using Studio.Views.GPT;

namespace Studio.ViewModels.GPT.Assistant
{
	/// <summary>One example string the GPT gave and whether the current pattern matches it.</summary>
	public record GptExampleTestResult(string Text, bool IsMatch)
	{
		public override string ToString() => (IsMatch ? "✓ " : "✗ ") + Text;
	}

	/// <summary>
	/// The regular-expression assistant of the RegEx step: the GPT writes a pattern from the user's examples or
	/// request, gives sample text and test strings for it; the pattern goes back to the step through the callback.
	/// Every GPT exchange of the session is kept through IGptSerializer (under GUID).
	/// </summary>
	public class AssistantMainViewModel : ReactiveObject
	{
		private const string RegExAnswerFormat = "Answer only with JSON: {\"regex\": \"<.NET regular expression>\"}.";

		private readonly Action<string> _assign;
		private readonly IGptJsonProvider _jsonProvider;
		private readonly IGptSerializer _serializer;
		private readonly List<(string Query, string Answer)> _exchanges = new();
		private readonly List<string> _history = new() { string.Empty };
		private int _historyIndex;
		private bool _movingInHistory;

		private string _inPropertyString = string.Empty;
		private bool _isUsingExamples = true;
		private bool _isCreactingGptExamples;
		private bool _isGeneratingRegEx;
		private bool _isGptConnected;
		private string _userExamples = string.Empty;
		private string _systemContext = "You write .NET regular expressions.";
		private string _prompt = string.Empty;
		private string _regExResult = string.Empty;
		private bool _regExResultErrorVisibility;
		private bool _showRegExOptions;
		private bool _ignoreCase, _multiLine, _singleLine, _explicitCapture, _ignorePatternWhitespace, _rightToLeft, _ecmaScript, _cultureInvariant;

		public AssistantMainViewModel(Action<string> assign)
		{
			_assign = assign;
			_jsonProvider = Locator.Current.GetService<IGptJsonProvider>() ?? new GptJsonProvider();
			_serializer = Locator.Current.GetService<IGptSerializer>() ?? new GptSerializer();

			var canRefresh = this.WhenAnyValue(x => x.RegExResult, x => x.IsGptConnected, (r, c) => c && !string.IsNullOrEmpty(r));
			var canGenerate = this.WhenAnyValue(x => x.IsGptConnected);

			GenerateRegEx = ReactiveCommand.CreateFromObservable(() => Observable.StartAsync(ct => AskRegEx(
				"Write a regular expression that matches each of these examples:\n" + UserExamples, ct))
				.TakeUntil(CancelGeneratingRegEx!), canGenerate);
			ExecuteGptQuery = ReactiveCommand.CreateFromObservable(() => Observable.StartAsync(ct => AskRegEx(Prompt, ct))
				.TakeUntil(CancelGeneratingRegEx!), canGenerate);
			CancelGeneratingRegEx = ReactiveCommand.Create(() => { });
			GenerateRegEx.IsExecuting.Merge(ExecuteGptQuery.IsExecuting).Subscribe(b => IsGeneratingRegEx = b);

			GenerateInString = ReactiveCommand.CreateFromTask(async ct =>
			{
				var answer = await Ask($"Write a short text containing several matches of the regular expression {RegExResult}. " +
					"Answer only with JSON: {\"text\": \"<the text>\"}.", ct);
				var text = _jsonProvider.FromAnswer<TextAnswer>(answer)?.Text;
				if (text != null)
					InPropertyString = text;
			}, canRefresh);

			RefreshAndCheckGptExamples = ReactiveCommand.CreateFromObservable(() => Observable.StartAsync(RefreshExamples)
				.TakeUntil(CancelGeneratingGptExamples!), canRefresh);
			CancelGeneratingGptExamples = ReactiveCommand.Create(() => { });
			RefreshAndCheckGptExamples.IsExecuting.Subscribe(b => IsCreactingGptExamples = b);

			ClearTestResults = ReactiveCommand.Create(() =>
			{
				PositiveTestResults.Clear();
				NegativeTestResults.Clear();
			});

			ShowGptConnectPanel = ReactiveCommand.CreateFromTask(async () =>
			{
				new GptConnectionConfigurationView().ShowDialog();
				await CheckConnection();
			});

			UnDo = ReactiveCommand.Create(() => MoveInHistory(-1), this.WhenAnyValue(x => x.RegExResult).Select(_ => _historyIndex > 0));
			ReDo = ReactiveCommand.Create(() => MoveInHistory(1), this.WhenAnyValue(x => x.RegExResult).Select(_ => _historyIndex < _history.Count - 1));
			AssignOutProperty = ReactiveCommand.Create(() => _assign(RegExResult));

			// A failed exchange (no network, wrong key) shows the connection as down instead of ending Studio.
			Observable.Merge(GenerateRegEx.ThrownExceptions, ExecuteGptQuery.ThrownExceptions, GenerateInString.ThrownExceptions,
					RefreshAndCheckGptExamples.ThrownExceptions, ShowGptConnectPanel.ThrownExceptions)
				.Subscribe(_ => IsGptConnected = false);

			this.WhenAnyValue(x => x.RegExResult).Skip(1).Where(_ => !_movingInHistory).Subscribe(AddToHistory);

			_ = CheckConnection();
		}

		public Guid GUID { get; } = Guid.NewGuid();

		public string InPropertyString
		{
			get => _inPropertyString;
			set => this.RaiseAndSetIfChanged(ref _inPropertyString, value);
		}

		public bool IsUsingExamples
		{
			get => _isUsingExamples;
			set => this.RaiseAndSetIfChanged(ref _isUsingExamples, value);
		}

		public bool IsCreactingGptExamples
		{
			get => _isCreactingGptExamples;
			private set => this.RaiseAndSetIfChanged(ref _isCreactingGptExamples, value);
		}

		public bool IsGeneratingRegEx
		{
			get => _isGeneratingRegEx;
			private set => this.RaiseAndSetIfChanged(ref _isGeneratingRegEx, value);
		}

		public bool IsGptConnected
		{
			get => _isGptConnected;
			private set => this.RaiseAndSetIfChanged(ref _isGptConnected, value);
		}

		public string UserExamples
		{
			get => _userExamples;
			set => this.RaiseAndSetIfChanged(ref _userExamples, value);
		}

		public string SystemContext
		{
			get => _systemContext;
			set => this.RaiseAndSetIfChanged(ref _systemContext, value);
		}

		public string Prompt
		{
			get => _prompt;
			set => this.RaiseAndSetIfChanged(ref _prompt, value);
		}

		public string RegExResult
		{
			get => _regExResult;
			set => this.RaiseAndSetIfChanged(ref _regExResult, value);
		}

		public bool RegExResultErrorVisibility
		{
			get => _regExResultErrorVisibility;
			set => this.RaiseAndSetIfChanged(ref _regExResultErrorVisibility, value);
		}

		public bool ShowRegExOptions
		{
			get => _showRegExOptions;
			set => this.RaiseAndSetIfChanged(ref _showRegExOptions, value);
		}

		public bool RegExOptionIgnoreCase { get => _ignoreCase; set => SetOption(ref _ignoreCase, value); }
		public bool RegExOptionMultiLine { get => _multiLine; set => SetOption(ref _multiLine, value); }
		public bool RegExOptionSingleLine { get => _singleLine; set => SetOption(ref _singleLine, value); }
		public bool RegExOptionExplicitCapture { get => _explicitCapture; set => SetOption(ref _explicitCapture, value); }
		public bool RegExOptionIgnorePatternWhitespace { get => _ignorePatternWhitespace; set => SetOption(ref _ignorePatternWhitespace, value); }
		public bool RegExOptionRightToLeft { get => _rightToLeft; set => SetOption(ref _rightToLeft, value); }
		public bool RegExOptionECMAScript { get => _ecmaScript; set => SetOption(ref _ecmaScript, value); }
		public bool RegExOptionCultureInvariant { get => _cultureInvariant; set => SetOption(ref _cultureInvariant, value); }

		/// <summary>The options the toggles set; ECMAScript admits only IgnoreCase and Multiline beside it.</summary>
		public RegexOptions RegExOptions =>
			RegExOptionECMAScript
				? RegexOptions.ECMAScript | (_ignoreCase ? RegexOptions.IgnoreCase : 0) | (_multiLine ? RegexOptions.Multiline : 0)
				: (_ignoreCase ? RegexOptions.IgnoreCase : 0) | (_multiLine ? RegexOptions.Multiline : 0)
				  | (_singleLine ? RegexOptions.Singleline : 0) | (_explicitCapture ? RegexOptions.ExplicitCapture : 0)
				  | (_ignorePatternWhitespace ? RegexOptions.IgnorePatternWhitespace : 0) | (_rightToLeft ? RegexOptions.RightToLeft : 0)
				  | (_cultureInvariant ? RegexOptions.CultureInvariant : 0);

		/// <summary>The current pattern with its options; throws ArgumentException for an invalid pattern.</summary>
		public Regex CurrentRegExWithOptions => new(RegExResult ?? string.Empty, RegExOptions);

		public ObservableCollection<GptExampleTestResult> PositiveTestResults { get; } = new();

		public ObservableCollection<GptExampleTestResult> NegativeTestResults { get; } = new();

		public ReactiveCommand<Unit, Unit> GenerateRegEx { get; }
		public ReactiveCommand<Unit, Unit> ExecuteGptQuery { get; }
		public ReactiveCommand<Unit, Unit> CancelGeneratingRegEx { get; }
		public ReactiveCommand<Unit, Unit> GenerateInString { get; }
		public ReactiveCommand<Unit, Unit> RefreshAndCheckGptExamples { get; }
		public ReactiveCommand<Unit, Unit> CancelGeneratingGptExamples { get; }
		public ReactiveCommand<Unit, Unit> ClearTestResults { get; }
		public ReactiveCommand<Unit, Unit> ShowGptConnectPanel { get; }
		public ReactiveCommand<Unit, Unit> UnDo { get; }
		public ReactiveCommand<Unit, Unit> ReDo { get; }
		public ReactiveCommand<Unit, Unit> AssignOutProperty { get; }

		private void SetOption(ref bool field, bool value, [CallerMemberName] string propertyName = "")
		{
			this.RaiseAndSetIfChanged(ref field, value, propertyName);
			this.RaisePropertyChanged(nameof(RegExOptions));
		}

		private async Task CheckConnection()
		{
			try
			{
				var engine = GptEngineConfigurator.Instance.Engine;
				IsGptConnected = engine != null && await engine.IsConnectionEstablished();
			}
			catch (Exception)
			{
				IsGptConnected = false;
			}
		}

		private async Task<string> Ask(string query, CancellationToken ct)
		{
			// OpenAI's engine completes a query, the EVVIVIO GPT server's a chat.
			var answer = GptEngineConfigurator.Instance.Engine switch
			{
				IGPTEngine engine => await engine.CompleteQuery(query, new GPTQueryOptions(), SystemContext, ct),
				PIXGPTEngine engine => await engine.CompleteChat(new List<ChatMessage>
				{
					new(ChatMessage.SystemRole, SystemContext),
					new(ChatMessage.UserRole, query),
				}, new GPTQueryOptions(), ct),
				_ => throw new InvalidOperationException("The GPT connection is not configured."),
			};
			_exchanges.Add((query, answer));
			_serializer.Serialize(_exchanges.Select(e => new { e.Query, e.Answer }).ToList());
			return answer;
		}

		private async Task AskRegEx(string request, CancellationToken ct)
		{
			var answer = await Ask(request + "\n" + RegExAnswerFormat, ct);
			RegExResult = _jsonProvider.FromAnswer<RegExAnswer>(answer)?.Regex ?? answer.Trim();
		}

		private async Task RefreshExamples(CancellationToken ct)
		{
			var answer = await Ask($"Give strings that the regular expression {RegExResult} must match and strings it must not match. " +
				"Answer only with JSON: {\"positive\": [\"...\"], \"negative\": [\"...\"]}.", ct);
			var examples = _jsonProvider.FromAnswer<ExamplesAnswer>(answer);
			var regex = CurrentRegExWithOptions;
			PositiveTestResults.Clear();
			NegativeTestResults.Clear();
			foreach (var text in examples?.Positive ?? new())
				PositiveTestResults.Add(new GptExampleTestResult(text, regex.IsMatch(text)));
			foreach (var text in examples?.Negative ?? new())
				NegativeTestResults.Add(new GptExampleTestResult(text, regex.IsMatch(text)));
		}

		private void AddToHistory(string value)
		{
			_history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
			_history.Add(value);
			_historyIndex = _history.Count - 1;
		}

		private void MoveInHistory(int step)
		{
			_historyIndex += step;
			_movingInHistory = true;
			RegExResult = _history[_historyIndex];
			_movingInHistory = false;
		}

		private sealed record RegExAnswer(string? Regex);

		private sealed record TextAnswer(string? Text);

		private sealed record ExamplesAnswer(List<string>? Positive, List<string>? Negative);
	}
}
