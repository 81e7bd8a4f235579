using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using ReactiveUI;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.XPath;

namespace Studio.ViewModels.Editors
{
	/// <summary>
	/// The editor of an expression property: shows the expression editor, or the XPath editor for a property that picks
	/// UI elements (VisualProviderConverter) and holds an XPath. SwitchEditorMode moves between the two; OK writes the
	/// current one's value (expression or XPath settings) into the property.
	/// </summary>
	public class PropertyEditorScreenViewModel : EditorViewModelBase, IScreen
	{
		public PropertyEditorScreenViewModel(EditorCreationArguments arguments) : base(arguments)
		{
			Arguments = arguments;
			var converter = arguments.StepPropertyValue.Property?.PropertyInfo?.GetCustomAttribute<VisualProviderConverterAttribute>();
			Router.Navigate.Execute(converter != null && arguments.StepPropertyValue.DataType == StepPropertyValueDataType.XPath
				? new XPathPropertyEditorViewModel(this, arguments.StepPropertyValue.XPathSettings?.Clone() ?? new XPathSettings())
				: new ExpressionPropertyEditorViewModel(this, arguments.StepPropertyValue.Expression ?? arguments.StepPropertyValue.ValueRepresentation)).Subscribe();
			SwitchEditorMode = ReactiveCommand.CreateFromObservable(Switch, Observable.Return(converter != null));
			Router.CurrentViewModel
				.Select(vm => vm is ExpressionPropertyEditorViewModel expression
					? expression.WhenAnyValue(x => x.Expression).Skip(1).Select(_ => true)
					: vm is XPathPropertyEditorViewModel xpath ? xpath.Changed : Observable.Return(false))
				.Switch()
				.Subscribe(dirty => IsDirty = dirty);
		}

		public EditorCreationArguments Arguments { get; }

		public RoutingState Router { get; } = new();

		public ReactiveCommand<Unit, Unit> SwitchEditorMode { get; }

		protected override object? GetEditedValue() => null;

		protected override IObservable<Unit> SaveChanges()
		{
			switch (Router.GetCurrentViewModel())
			{
				case XPathPropertyEditorViewModel xpath:
					Apply(() => StepPropertyValue.SetXPathSettings(xpath.XPathSettings, true));
					break;
				case ExpressionPropertyEditorViewModel expression:
					Apply(() => StepPropertyValue.SetExpression(expression.Expression, true));
					break;
			}
			return Observable.Return(Unit.Default);
		}

		/// <summary>XPath to expression (confirmed: the XPath becomes a string literal); expression to XPath (it must parse).</summary>
		private IObservable<Unit> Switch()
		{
			switch (Router.GetCurrentViewModel())
			{
				case XPathPropertyEditorViewModel xpath:
					return xpath.ConfirmSwitchEditor.Handle(Unit.Default)
						.Where(confirmed => confirmed)
						.SelectMany(_ => Router.Navigate.Execute(new ExpressionPropertyEditorViewModel(this,
							Microsoft.CodeAnalysis.CSharp.SymbolDisplay.FormatLiteral(xpath.XPathSettings.XPath ?? string.Empty, true))))
						.Select(_ => Unit.Default)
						.Do(_ => IsDirty = true)
						.DefaultIfEmpty(Unit.Default);
				case ExpressionPropertyEditorViewModel expression:
					var text = expression.Expression?.Trim() ?? string.Empty;
					if (text.Length >= 2 && text.StartsWith('"') && text.EndsWith('"'))
						text = text[1..^1].Replace("\\\"", "\"").Replace("\\\\", "\\");
					var settings = XPathSettings.TryParse(text, out var errors) ?? new XPathSettings();
					return errors != null
						? expression.ShowXPathParseError.Handle(errors)
						: Router.Navigate.Execute(new XPathPropertyEditorViewModel(this, settings)).Select(_ => Unit.Default).Do(_ => IsDirty = true);
				default:
					return Observable.Return(Unit.Default);
			}
		}
	}
}
