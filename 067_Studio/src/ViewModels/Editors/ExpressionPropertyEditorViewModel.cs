using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen;
using VALVINOR.Core.Base;
using VALVINOR.Engine;
using VALVINOR.Logic;

namespace Studio.ViewModels.Editors
{
	/// <summary>
	/// The C# expression of a property, edited in the code editor. For an ExecuteCSCode step the editor can switch between
	/// expression and code mode (a message tells what each mode means). AcceptChangesCommand is the screen's OK.
	/// </summary>
	public class ExpressionPropertyEditorViewModel : ReactiveObject, IRoutableViewModel
	{
		private readonly PropertyEditorScreenViewModel _screen;
		private string? _expression;
		private bool _isEditingCode;

		public ExpressionPropertyEditorViewModel(PropertyEditorScreenViewModel screen, string? expression)
		{
			_screen = screen;
			_expression = expression;
			CanSwitchToCodeEditor = (Step as ExecutableStep)?.ActivityType == typeof(ExecuteCSCode);
			_isEditingCode = CanSwitchToCodeEditor;
			this.WhenAnyValue(x => x.IsEditingCode).Skip(1).DistinctUntilChanged()
				.SelectMany(code => code ? ShowCodeEditorMessage.Handle(Unit.Default) : ShowExpressionEditorMessage.Handle(Unit.Default))
				.Subscribe();
		}

		public string UrlPathSegment => "expression";

		public IScreen HostScreen => _screen;

		public StepPropertyValue StepPropertyValue => _screen.StepPropertyValue;

		public AbstractStep Step => _screen.Step;

		public ScriptDocumentViewModel ScriptDocument => _screen.ScriptDocument;

		public Context ScriptContext => _screen.ScriptContext;

		public string? Expression
		{
			get => _expression;
			set => this.RaiseAndSetIfChanged(ref _expression, value);
		}

		public bool CanSwitchToCodeEditor { get; }

		public bool IsEditingCode
		{
			get => _isEditingCode;
			set => this.RaiseAndSetIfChanged(ref _isEditingCode, value);
		}

		public ReactiveCommand<Unit, Unit> AcceptChangesCommand => _screen.AcceptChangesCommand;

		public Interaction<Unit, Unit> ShowCodeEditorMessage { get; } = new();

		public Interaction<Unit, Unit> ShowExpressionEditorMessage { get; } = new();

		/// <summary>Input: the parse error of an expression that was to become an XPath.</summary>
		public Interaction<string, Unit> ShowXPathParseError { get; } = new();
	}
}
