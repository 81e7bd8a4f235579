/*
 * Edits a step property value as text in a code editor and offers a popup list of context
 * variables; picking one replaces the whole value. Editor text flows to the view model through a
 * throttled signal, and error and warning state from the value drives two icons. When a feature
 * flag is on, changes to the same step's workbook-path property reload the variable list. All
 * wiring happens in WhenActivated and is torn down through the shared CompositeDisposable.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Extensions;
using VALVINOR.Engine;
using VALVINOR.Logic;
using VALVINOR.Logic.Steps.Events;
using CodeContractor.FeatureManagement;
using ICSharpCode.AvalonEdit.CodeCompletion;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using RoslynPad.Roslyn.Completion;
using Splat;
using VALVINOR.Extensions;
using Studio.Assistive;
using Studio.Assistive.StepProperties;
using Studio.Core.Domain;
using Studio.Project.Controls.Editors;
using Studio.Reactive;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using UI;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item;

[PropertyView("ExcelSheetSelector")]
public partial class ExcelSheetSelectorView : ReactiveUserControl<StepPropertyValueEditorViewModel>
{
	/// <summary>
	/// Resolved in the constructor; used both to listen for path changes and to publish the initial
	/// path.
	/// </summary>
	private readonly IEventService _eventService;

	/// <summary>
	/// Template parts found on activation; they are null until WhenActivated runs.
	/// </summary>
	internal ListBox ContextVariablesComboBox { get; private set; }

	internal Popup ContextVariablesComboBoxPopup { get; private set; }

	internal UI.Controls.RaldeVoToggleButton OpenPopupBtn { get; private set; }

	private static readonly TimeSpan _loadSheetNamesDelay = TimeSpan.FromMilliseconds(500L);

	private static readonly IRoslynPadHostProvider _roslynPadHostProvider = Locator.Current.GetRequiredService<IRoslynPadHostProvider>();

	/// <summary>
	/// While true, the view-model-to-view converter returns the editor's own text, so the editor
	/// keeps what it shows.
	/// </summary>
	private bool IsEditorDocumentClosed => propertyValueEditor.IsDocumentClosed;

	private CodeEditorNew CodeEditor => propertyValueEditor;

	public ExcelSheetSelectorView()
	{
		_eventService = Locator.Current.GetRequiredService<IEventService>();
		InitializeComponent();
		this.WhenActivated(delegate(CompositeDisposable d)
		{
			// Seeds the editor before the bindings exist; a missing view model or value gives an
			// empty string.
			propertyValueEditor.Text = base.ViewModel?.StepPropertyValue?.ValueRepresentation ?? string.Empty;
			buttonList.StepPropertyViewModel = base.ViewModel;
			this.OneWayBind(base.ViewModel, vm => vm.IsBeingEdited, v => v.propertyValueEditor.IsReadOnly).DisposeWith(d);
			// Clicking the editor while it is read-only runs EditProperty with no argument.
			propertyValueEditor.Events().PreviewMouseLeftButtonDown.Where((MouseButtonEventArgs _) => propertyValueEditor.IsReadOnly).Select((MouseButtonEventArgs _) => Unit.Default).InvokeCommand(this, v => v.ViewModel.EditProperty)
				.DisposeWith(d);
			// View text reaches the view model only on this signal. The first emission is skipped,
			// and 700 ms of quiet is required on the main thread. Typing "Sheet1" quickly sends
			// one update, 700 ms after the last key.
			this.Bind(base.ViewModel, vm => vm.StepPropertyValue.ValueRepresentation, v => v.propertyValueEditor.Document.Text, this.WhenAnyValue(x => x.propertyValueEditor.Document.Text).Skip(1).Throttle(TimeSpan.FromMilliseconds(700.0), RxApp.MainThreadScheduler)
				.DistinctUntilChanged(), (string value) => IsEditorDocumentClosed ? propertyValueEditor.Document.Text : (value ?? string.Empty), (string value) => value, TriggerUpdate.ViewToViewModel)
				.DisposeWith(d);
			this.OneWayBind(base.ViewModel, vm => vm.ScriptContext, v => v.propertyValueEditor.ScriptContext).DisposeWith(d);
			this.OneWayBind(base.ViewModel, vm => vm.ScriptDocument, v => v.propertyValueEditor.ScriptDocument).DisposeWith(d);
			this.OneWayBind(base.ViewModel, vm => vm.StepPropertyValue, v => v.propertyValueEditor.EditableStepPropertyValue).DisposeWith(d);
			// On focus loss, the selection collapses to the start. The pooled wrapper is reached
			// through its inner editor.
			propertyValueEditor.Events().LostFocus.Subscribe(delegate(RoutedEventArgs e)
			{
				switch (e.Source)
				{
				case CodeEditorNewPooling codeEditorNewPooling:
					codeEditorNewPooling.CodeEditor.Select(0, 0);
					break;
				case CodeEditorNew codeEditorNew:
					codeEditorNew.Select(0, 0);
					break;
				}
			}).DisposeWith(d);
			// The direct casts throw if a template part has a different type.
			ContextVariablesComboBox = (ListBox)CodeEditor.FindTemplateElement("ContextVariablesComboBox");
			ContextVariablesComboBoxPopup = (Popup)CodeEditor.FindTemplateElement("ContextVariablesComboBoxPopup");
			OpenPopupBtn = (UI.Controls.RaldeVoToggleButton)CodeEditor.FindTemplateElement("OpenPopupBtn");
			this.WhenAnyValue(x => x.ViewModel.PossibleContextVariables).BindTo(ContextVariablesComboBox, v => v.ItemsSource).DisposeWith(d);
			// WhereNotNull stops the reset at the popup close from clearing the value.
			this.WhenAnyValue(v => v.ContextVariablesComboBox.SelectedItem).WhereNotNull().BindTo(this, v => v.ViewModel.StepPropertyValue.ValueRepresentation)
				.DisposeWith(d);
			// Clearing the selection on close lets the same variable be picked again, because
			// re-selecting it is a real SelectedItem change.
			ContextVariablesComboBoxPopup.Events().Closed.Select((EventArgs _) => (object)null).BindTo(this, v => v.ContextVariablesComboBox.SelectedItem)
				.DisposeWith(d);
			OpenPopupBtn.Events().LostFocus.Subscribe(delegate
			{
				OpenPopupBtn.IsChecked = false;
			}).DisposeWith(d);
			// Hides the list when the view model supplies no variables.
			this.WhenAnyValue(v => v.ContextVariablesComboBox.HasItems).BindTo(this, v => v.ContextVariablesComboBox.Visibility)
				.DisposeWith(d);
			// ObserveOnDispatcher marshals error and warning changes to the UI thread before they
			// reach the icons.
			this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.HaveErrors).ObserveOnDispatcher().BindTo(this, v => v.PropertyErrorIcon.Visibility)
				.DisposeWith(d);
			this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.ErrorString).ObserveOnDispatcher().BindTo(this, v => v.PropertyErrorIcon.ToolTip)
				.DisposeWith(d);
			this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.HasWarnings).ObserveOnDispatcher().BindTo(this, v => v.propertyWarningIcon.Visibility)
				.DisposeWith(d);
			this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.WarningsString).ObserveOnDispatcher().BindTo(this, v => v.propertyWarningIcon.ToolTip)
				.DisposeWith(d);
			InitializeSheetNameHelper(d);
		});
	}

	/// <summary>
	/// Wires the reload of context variables from the workbook path and sends the current path
	/// once.
	/// </summary>
	private void InitializeSheetNameHelper(CompositeDisposable d)
	{
		// With the feature off, neither the reload subscription nor the initial publish happens.
		if (!RpaFeatureManager.Default.IsEnabled(Features.DataItem))
		{
			return;
		}
		// Only changes to this step's workbook path property pass on. The 500 ms throttle keeps
		// only the last change in a burst, so a path typed character by character triggers a
		// single sheet-name reload.
		_eventService.Events<StepPropertyChangedInfo>().Where((StepPropertyChangedInfo x) => x.StepPropertyValue != null && ExcelActivitiesConstants.AvailableFileNameProperties.Contains(x.StepPropertyValue.PropertyName) && (base.ViewModel?.Step?.PropertyValues?.Contains(x.StepPropertyValue) ?? false)).Throttle(_loadSheetNamesDelay, RxApp.MainThreadScheduler).Do(delegate
		{
			// Refreshes the editor against the Roslyn host before the variable load is requested.
			CodeEditor.Update(_roslynPadHostProvider.Host, false, false);
		})
			.Select((StepPropertyChangedInfo x) => new ExcelContextVariablesDataArg
			{
				StepPropertyValue = x.StepPropertyValue,
				PathToBookExpression = x.NewExpression
			}).InvokeCommand(this, v => v.ViewModel.LoadExcelContextVariables)
			.DisposeWith(d);
		// The first property whose name is in the file-name list is treated as the workbook path.
		StepPropertyValue stepPropertyValue = base.ViewModel.Step?.PropertyValues?.FirstOrDefault((StepPropertyValue x) => ExcelActivitiesConstants.AvailableFileNameProperties.Contains(x.PropertyName));
		if (stepPropertyValue != null)
		{
			StepPropertyChangedInfo value = new StepPropertyChangedInfo
			{
				StepPropertyValue = stepPropertyValue,
				NewExpression = stepPropertyValue.Expression
			};
			// Publishing after subscribing routes the initial path through the same filter and
			// throttle, so the list loads 500 ms after activation.
			_eventService.Publish(value);
		}
	}
}
