/*
 * Chooses which editor view displays one step property and connects that view to an editor view
 * model built from the surrounding panel and screen. A view contract name is derived from the
 * property's metadata, value and data type, then throttled and bound to a view host that shows the
 * matching view. On activation the label and tooltip are bound. An editor view model is rebuilt
 * from this property, the panel's step, document and context, and the screen's editable list, and
 * its edit requests are forwarded to the ancestor project screen's open-editor command.
 */
using VALVINOR.Core;
using VALVINOR.Core.OperatingSystem;
using VALVINOR.Enums;
using VALVINOR.Logic;
using Studio.ViewModels.Editors;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Views.ProjectScreen.Panels.StepProperties.Properties;

using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

using UI;

using ReactiveUI;
using Splat;
using VALVINOR.Extensions;

namespace Studio.Views.ProjectScreen.Panels
{
    [ViewContract(nameof(StepPropertyView))]
    public partial class StepPropertyView : ReactiveUserControl<StepPropertyValue>
    {
        /// <summary>
        /// Resolved once from the Splat locator and shared by every instance; it is handed to each
        /// editor view model created below.
        /// </summary>
        private static readonly IStudioPlatformOptions _platformOptions = Locator.Current.GetRequiredService<IStudioPlatformOptions>();

        /// <summary>
        /// Property types compared by exact equality in the contract selector, so a subclass of one
        /// of these types does not get the button editor.
        /// </summary>
        private static readonly Type[] _buttonEditorTypes = new Type[]
        {
            typeof(ExpressionArguments),
            typeof(Activities.Strings.Classification.Classifier),
            typeof(Activities.ML.Models.TeachMLInputModel),
            typeof(VALVINOR.Master.FormModels.FormFieldModel),
            typeof(VALVINOR.Collections.DictionarySettings),
            typeof(VALVINOR.Collections.DataTableSettings),
            typeof(Activities.BaseCollections.DataTable.Logic.FilteringSettings)
        };

        private readonly IObservable<string> _viewContractObservable;

        public StepPropertyView()
        {
            this.InitializeComponent();

            // Recomputed whenever the view model or its property, value or data type changes.
            // Bursts of changes within 100 ms collapse to the last result, which is then delivered
            // on the UI thread.
            _viewContractObservable = this.WhenAnyValue(
                v => v.ViewModel,
                v => v.ViewModel.Property,
                v => v.ViewModel.Value,
                v => v.ViewModel.DataType,
                (spv, prop, value, dataType) =>
                {
                    // Properties whose IsIn is false skip every check and get the default view.
                    if (spv is not null && prop.IsIn)
                    {
                        var propType = prop.Type;
                        // Any of three conditions selects the blocked view: a Blocked data type, a
                        // code-editor property that already has a value, or a date chooser holding
                        // a non-default DateTime. A date chooser holding default(DateTime) still
                        // goes through the type checks below.
                        if ((!dataType.HasValue || dataType.Value != StepPropertyValueDataType.Blocked) &&
                            !(prop.IsCodeEditor && value != null) &&
                            !(prop.IsDateTimeChooser && value is DateTime dateTimeValue && dateTimeValue != default))
                        {
                            // Checks run in order and the first match wins, so a bool property
                            // gets the bool view even if other flags are set.
                            if (propType == typeof(bool))
                            {
                                return nameof(BoolStepPropertyView);
                            }
                            if (propType == typeof(HotkeyArguments))
                            {
                                return nameof(ButtonActionStepPropertyView);
                            }
                            if (prop.IsMultipleEnumOptionsPicker)
                            {
                                return nameof(MultipleEnumStepPropertyView);
                            }
                            if (propType.IsEnum)
                            {
                                return nameof(EnumStepPropertyView);
                            }

                            foreach (var bt in _buttonEditorTypes)
                            {
                                if (bt == propType)
                                {
                                    return nameof(ButtonStepPropertyView);
                                }
                            }

                            // An image chooser with no value, or an empty step property value,
                            // falls through to the link and go-to checks and then to the default
                            // view.
                            if (prop.IsImageChooser && propType == typeof(Images.Core.Picture))
                            {
                                if (!spv.IsEmpty && value is not null)
                                {
                                    return nameof(PictureStepPropertyView);
                                }
                            }

                            if (prop.IsLinkSelector)
                            {
                                return nameof(LinkStepPropertyView);
                            }

                            if (prop.IsGoToTargetSelector)
                            {
                                return nameof(GoToArgumentsStepPropertyView);
                            }
                        }
                        else
                        {
                            return nameof(BlockedStepPropertyView);
                        }
                    }

                    // The feature flag is read on each evaluation, so the default view follows the
                    // flag's current state.
                    return CodeContractor.FeatureManagement.RpaFeatureManager.Default.IsEnabled(CodeContractor.FeatureManagement.Features.ExpressionsRewrite) ?
                        nameof(DefaultStepPropertyViewNew) :
                        nameof(DefaultStepPropertyView);
                })
                .Throttle(TimeSpan.FromMilliseconds(100), RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler);

            // All subscriptions made here are disposed when the view deactivates.
            this.WhenActivated(d =>
            {
                _viewContractObservable
                    .BindTo(PropertyValueViewHost, x => x.ViewContract)
                    .DisposeWith(d);

                // A required property gets an asterisk, e.g. "Path" becomes "Path*".
                this.WhenAnyValue(
                        v => v.ViewModel.Property.ScreenName,
                        v => v.ViewModel.Property.IsRequired,
                        (name, isRequired) => isRequired ? name + "*" : name)
                    .BindTo(this, v => v.PropertyNameTextBlock.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.Property.Description, v => v.PropertyNameTextBlock.ToolTip)
                    .DisposeWith(d);

                // Both ancestors are looked up at activation time, so this view depends on sitting
                // inside these containers.
                var stepPropertiesPanelView = this.FindVisualAncestor<StepPropertiesPanelView>();
                var projectScreenView = this.FindVisualAncestor<ProjectScreenView>();

                // CombineLatest emits only after every source has produced a value. Count is
                // included only to trigger a rebuild when items are added to or removed from the
                // same editable list. Replay(1) with RefCount shares one view model instance
                // between the host binding and the edit subscription below.
                var stepPropertyValueEditorViewModelObservable = this.WhenAnyValue(v => v.ViewModel)
                     .CombineLatest(
                        stepPropertiesPanelView.WhenAnyValue(p => p.ViewModel.Step),
                        stepPropertiesPanelView.WhenAnyValue(p => p.ViewModel.ScriptDocument),
                        stepPropertiesPanelView.WhenAnyValue(p => p.ViewModel.ScriptContext),
                        projectScreenView.WhenAnyValue(p => p.ViewModel.EditableSPV),
                        projectScreenView.WhenAnyValue(p => p.ViewModel.EditableSPV.Count),
                        (currentSPV, step, document, context, editableSPVList, _) => (currentSPV, step, document, context, editableSPVList))
                    .Throttle(TimeSpan.FromMilliseconds(100), RxApp.TaskpoolScheduler)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Select(tuple =>
                    {
                        var (currentSPV, step, document, context, editableSPVList) = tuple;

                        // The editable flag is true when the screen's list contains an entry equal
                        // to this value. No current value yields a null view model.
                        return currentSPV is not null ?
                            new StepPropertyValueEditorViewModel(
                                currentSPV,
                                step,
                                document,
                                context,
                                editableSPVList.Any(spv => spv.Equals(currentSPV)),
                                _platformOptions) :
                            null;
                    })
                    .Replay(1)
                    .RefCount();

                stepPropertyValueEditorViewModelObservable
                    .BindTo(this, v => v.PropertyValueViewHost.ViewModel)
                    .DisposeWith(d);

                // Switch listens only to the latest view model's EditProperty; a null view model
                // maps to Never, which silences edits. Requests missing a step, document or
                // context are dropped before the command runs.
                stepPropertyValueEditorViewModelObservable
                    .Select(vm => vm?.EditProperty.Select(_ => vm) ?? Observable.Never<StepPropertyValueEditorViewModel>())
                    .Switch()
                    .Where(vm => vm is not null && vm.Step is not null && vm.ScriptDocument is not null && vm.ScriptContext is not null)
                    .Select(vm => new EditorCreationArguments(vm.StepPropertyValue, vm.Step, vm.ScriptDocument, vm.ScriptContext))
                    .InvokeCommand(projectScreenView, x => x.ViewModel.OpenEditorCommand)
                    .DisposeWith(d);
            });
        }
    }
}
