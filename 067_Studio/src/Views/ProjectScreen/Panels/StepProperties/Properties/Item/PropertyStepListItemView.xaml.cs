/*
 * Shows one step property as a label plus a hosted value editor, choosing which editor view to
 * host from the property's flags and current value. A throttled pipeline over the view model,
 * property, value and data type produces a view contract string that the view host uses to pick
 * its view. On activation the control binds the label and tooltip, then combines its own view
 * model with state from the enclosing step properties panel and project screen to build an editor
 * view model for the host. That editor view model's EditProperty signal is forwarded, with step,
 * document and context, to the project screen's OpenEditorCommand.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Studio.Extensions;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using AvalonDock.Controls;
using VALVINOR.Core;
using VALVINOR.Engine;
using VALVINOR.Enums;
using VALVINOR.Logic;
using VALVINOR.Logic.Steps;
using Splat;
using VALVINOR.Extensions;
using Studio.ViewModels.Editors;
using UI.ViewModels;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item;

public partial class PropertyStepListItemView : ReactiveUserControl<StepPropertyValue>
{
    /// <summary>
    /// Resolved once from the Splat locator when the type is first used, shared by every instance
    /// and passed into each editor view model.
    /// </summary>
    private static readonly IStudioPlatformOptions _platformOptions = Locator.Current.GetRequiredService<IStudioPlatformOptions>();
    
    /// <summary>
    /// Shared debounce for both pipelines: changes arriving within 25 ms of each other collapse
    /// into one update, so the host does not rebuild its view for each intermediate value.
    /// </summary>
    private static readonly TimeSpan _propertyViewHostUpdateDelay = TimeSpan.FromMilliseconds(25);

    /// <summary>
    /// Built in the constructor but only subscribed inside WhenActivated, so contract selection
    /// runs only while the control is active.
    /// </summary>
    private readonly IObservable<string?> _viewContractObservable;

    public PropertyStepListItemView()
    {
        InitializeComponent();

        // Taking on an implicit assumption about viewmodels and property types is dangerous, but property types
        // are actually determined by viewmodels so we don't really have much of a choice here.
        _viewContractObservable = this.WhenAnyValue(v => v.ViewModel, v => v.ViewModel.Property, v => v.ViewModel.Value, v => v.ViewModel.DataType)
            .Throttle(_propertyViewHostUpdateDelay, RxApp.MainThreadScheduler)
            .Select(
                tuple =>
                {
                    StepPropertyValue? currentSPV = tuple.Item1;
                    VALVINOR.Core.Property currentProperty = tuple.Item2;
                    object? currentValue = tuple.Item3;
                    StepPropertyValueDataType? currentDataType = tuple.Item4;

                    var currentType = currentProperty.Type;

                    // The blocked view wins over every later check, e.g. a code-editor property
                    // with a non-null value is blocked even if its type is an enum; && binds
                    // tighter than ||, so a date chooser is blocked only when its value is a
                    // DateTime other than default(DateTime).
                    if (currentDataType == StepPropertyValueDataType.PixieScript ||
                        currentProperty.IsCodeEditor && currentValue != null ||
                        currentProperty.IsDateTimeChooser && currentValue is DateTime date && date != default)
                        return nameof(BlockedStepPropertyView);

                    // Picture-typed image choosers fall back to the String contract when the step
                    // property value is empty or its value is null.
                    if (currentProperty.IsImageChooser && currentType == typeof(Images.Core.Picture))
                        return !currentSPV!.IsEmpty && currentValue != null ? nameof(Images.Core.Picture) : nameof(String);

                    if (currentProperty.IsLinkSelector)
                        return nameof(LinkStepPropertyView);

                    if (currentProperty.IsGoToTargetSelector)
                        return nameof(GoToArgumentsStepPropertyView);

                    // This check comes before the multiple-enum picker check, so a property whose
                    // Type is an enum always gets the Enum contract here.
                    if (currentProperty.Type.IsEnum)
                        return nameof(Enum);

                    if (currentProperty.IsMultipleEnumOptionsPicker)
                        return nameof(MultipleEnumStepPropertyView);

                    // Default contract is the short type name, e.g. a property of type Int32
                    // yields "Int32".
                    return currentProperty.Type.Name;
                }
            );

        this.WhenActivated(
            d =>
            {
                _viewContractObservable
                    .BindTo(PropertyValueViewHost, x => x.ViewContract)
                    .DisposeWith(d);

                // Required properties get a trailing asterisk, e.g. "Name" with IsRequired true is
                // shown as "Name*".
                this.WhenAnyValue(v => v.ViewModel.Property.ScreenName, v => v.ViewModel.Property.IsRequired,
                        (name, isRequired) => isRequired ? $"{name}*" : name)
                    .BindTo(this, v => v.PropertyNameTextBlock.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.Property.Description, v => v.PropertyNameTextBlock.ToolTip)
                    .DisposeWith(d);


                // Looked up on activation, when the control sits in the visual tree; the
                // null-forgiving operators assume both ancestors are present.
                var parentPanel = this.FindVisualAncestor<StepPropertiesPanelView>()!;
                var scriptScreen = this.FindVisualAncestor<ProjectScreenView>()!;
                
                // CombineLatest emits only after all six sources have produced a value, then on
                // any change; the Count source makes adding or removing entries re-evaluate the
                // editable flag, and its value is discarded below.
                var editorVM = Observable.CombineLatest(
                            this.WhenAnyValue(v => v.ViewModel),
                            parentPanel.WhenAnyValue(p => p.ViewModel.Step),
                            parentPanel.WhenAnyValue(p => p.ViewModel.ScriptDocument),
                            parentPanel.WhenAnyValue(p => p.ViewModel.ScriptContext),
                            scriptScreen.WhenAnyValue(p => p.ViewModel.EditableSPV),
                            scriptScreen.WhenAnyValue(p => p.ViewModel.EditableSPV.Count),
                            ValueTuple.Create
                        )
                        .Throttle(_propertyViewHostUpdateDelay, RxApp.MainThreadScheduler)
                        .Select(
                            t =>
                            {
                                var (currentSPV, step, scriptDocument, scriptContext, editableSPV, _) = t;

                                // Without a view model there is nothing to edit; the null reaches
                                // the host and maps to a never-emitting stream in the edit
                                // pipeline.
                                if (currentSPV is null)
                                    return null;

                                // A fresh editor view model is built per throttled emission; the
                                // editable flag is true when any EditableSPV entry equals this
                                // step property value.
                                return new StepPropertyValueEditorViewModel(
                                    currentSPV,
                                    step,
                                    scriptDocument,
                                    scriptContext,
                                    editableSPV.Any(spv => spv.Equals(currentSPV)),
                                    _platformOptions
                                );
                            }
                        )
                        .Replay(1)
                        .RefCount();

                    // Replay(1).RefCount() shares one subscription between this binding and the
                    // edit pipeline, so both work with the same editor view model instance.
                    editorVM
                        .BindTo(this, v => v.PropertyValueViewHost.ViewModel)
                        .DisposeWith(d);

                    // Switch listens only to the latest editor view model's EditProperty, dropping
                    // edits from replaced ones; requests lacking a step, document or context are
                    // filtered out before becoming EditorCreationArguments.
                    editorVM
                        .Select(
                            vm => vm == null
                                ? Observable.Never<StepPropertyValueEditorViewModel>()
                                : vm.EditProperty
                                    .Select(_ => vm)
                        )
                        .Switch()
                        .WhereNotNull()
                        .Where(vm => vm is { Step: not null, ScriptDocument: not null, ScriptContext: not null })
                        .Select(
                            vm => new EditorCreationArguments(
                                vm.StepPropertyValue,
                                vm.Step!,
                                vm.ScriptDocument!,
                                vm.ScriptContext!
                            )
                        )
                        .InvokeCommand(scriptScreen, x => x.ViewModel.OpenEditorCommand)
                        .DisposeWith(d);
            }
        );
    }
}
