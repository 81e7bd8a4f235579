/*
 * Wraps one XPath attribute for binding, exposing its name, value, enabled flag and C# expression
 * flag. While activated, those getters read output properties fed by the attribute's own change
 * notifications; before the first activation they read the attribute directly. Setters always
 * write straight to the attribute. The two commands do nothing when run, but their executions
 * drive IsEditingValue. Running the edit command also clears the chosen script variable and the
 * expression flag. Picking a variable name writes that name as the value and marks it as a C#
 * expression.
 */
using VALVINOR.XPath;
using DynamicData;
using EVVIVIO.Recorder.Options;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

public sealed class XPathAttributeViewModel : ActivatableViewModel
{
	private static readonly Action _doNothing = () => { };

	private readonly XPathAttribute _attribute;
	private readonly IRecorderApplicationOptions _applicationOptions;

	private readonly ObservableAsPropertyHelper<bool> _isEditingValue;

	private ObservableAsPropertyHelper<string>? _attributeName;
	private ObservableAsPropertyHelper<string>? _attributeValue;
	private ObservableAsPropertyHelper<bool>? _attributeEnabled;
	private ObservableAsPropertyHelper<bool>? _attributeValueIsExpression;
	[Reactive] public string? SelectedVariableName { get; set; }

	public XPathAttributeViewModel(XPathAttribute attribute, IRecorderApplicationOptions applicationOptions)
	{
		_attribute = attribute;
		_applicationOptions = applicationOptions;

		EditAttributeValueCommand = ReactiveCommand.Create(_doNothing);
		AcceptAttributeValueChangeCommand = ReactiveCommand.Create(_doNothing);

		// Each edit turns editing on and each accept turns it off, starting from false;
		// deferSubscription waits to subscribe until IsEditingValue is first read.
		_isEditingValue = Observable.Merge(
			EditAttributeValueCommand.Select(_ => true),
			AcceptAttributeValueChangeCommand.Select(_ => false)
		).StartWith(false).ToProperty(this, nameof(IsEditingValue), deferSubscription: true);

		this.WhenAnyValue(x => x.SelectedVariableName)
			.WhereNotNull()
			.Do(variableName =>
			{
				IsCSharpExpression = true;
				Value = variableName;
			})
			.Subscribe();

		// Clearing the variable first means a later pick of the same name is a change again, so it
		// writes through.
		EditAttributeValueCommand.Do(_ =>
		{
			SelectedVariableName = null;
			IsCSharpExpression = false;
		}).Subscribe();

		this.WhenActivated(d =>
		{
			// Each helper's initial value is read from the attribute, so bindings see current data
			// before any change arrives.
			_attribute.WhenAnyValue(x => x.Name)
				.ToProperty(this, nameof(Name), out _attributeName, () => _attribute.Name)
				.DisposeWith(d);
			_attribute.WhenAnyValue(x => x.Value)
				.ToProperty(this, nameof(Value), out _attributeValue, () => _attribute.Value)
				.DisposeWith(d);
			_attribute.WhenAnyValue(x => x.IsEnabled)
				.ToProperty(this, nameof(IsEnabled), out _attributeEnabled, () => _attribute.IsEnabled)
				.DisposeWith(d);
			_attribute.WhenAnyValue(x => x.IsCSharpExpression)
				.ToProperty(this, nameof(IsCSharpExpression), out _attributeValueIsExpression, () => _attribute.IsCSharpExpression)
				.DisposeWith(d);
		});
	}

	/// <summary>
	/// Falls back to the attribute itself while the helper is still null, that is, before the first
	/// activation.
	/// </summary>
	public string Name => _attributeName?.Value ?? _attribute.Name;

	public string Value { get => _attributeValue?.Value ?? _attribute.Value; set => _attribute.Value = value; }

	public bool IsEnabled { get => _attributeEnabled?.Value ?? _attribute.IsEnabled; set => _attribute.IsEnabled = value; }
	public bool IsCSharpExpression { get => _attributeValueIsExpression?.Value ?? _attribute.IsCSharpExpression; set => _attribute.IsCSharpExpression = value; }

	public bool IsEditingValue => _isEditingValue.Value;
	public IReadOnlyList<string> ScriptVariableNames => _applicationOptions.ScriptVariableNames;

	public ReactiveCommand<Unit, Unit> EditAttributeValueCommand { get; }

	public ReactiveCommand<Unit, Unit> AcceptAttributeValueChangeCommand { get; }
}
