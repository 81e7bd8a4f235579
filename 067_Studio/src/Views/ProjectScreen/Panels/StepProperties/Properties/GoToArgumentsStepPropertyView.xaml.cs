/*
 * Edits a step's go-to target id. The text box syncs both ways with the view model's property
 * value, and each text change asks the step to recalculate its go-to target. Error and warning
 * state is mirrored into icons, and a toggle button is tied to the script document's
 * hover-tracking mode. All subscriptions are made on activation and disposed through `d` on
 * deactivation.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using VALVINOR.Core.Attributes;
using ReactiveUI;
using Studio.Extensions;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties
{
    [ViewContract("GoToArgumentsStepPropertyView")]
    [PropertyView("GoToArgumentsStepPropertyView")]
    public partial class GoToArgumentsStepPropertyView : ReactiveUserControl<StepPropertyValueEditorViewModel>
    {
        public GoToArgumentsStepPropertyView()
        {
            InitializeComponent();
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel,
                        vm => vm.StepPropertyValue.Value,
                        v => v.TargetIdTextBox.Text)
                    .DisposeWith(d);

                // Replay(1) makes this a connectable stream. Nothing flows until Connect below, so
                // both consumers are attached first and share one subscription to the text.
                var connectable = this.WhenAnyValue(v => v.TargetIdTextBox.Text)
                    .Replay(1);

                // Skip(1) drops the value the text box holds at activation, so activating the view
                // does not write that text straight back into the property value.
                connectable
                    .Skip(1)
                    .BindTo(ViewModel, vm => vm.StepPropertyValue.Value);

                // The initial text is not skipped here, so recalculation also runs once at
                // activation. WithLatestFrom emits only after Step has produced a value, and the
                // filter keeps null steps from being called.
                connectable
                    .WithLatestFrom(this.WhenAnyValue(v => v.ViewModel!.Step))
                    .Where(tuple => tuple.Item2 != null)
                    .Do(tuple =>
                    {
                        tuple.Item2.RecalculateGoToTargetId();
                    })
                    .Subscribe()
                    .DisposeWith(d);

                connectable.Connect().DisposeWith(d);

                // Each icon update is delivered on the dispatcher before it touches the control.
                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.HaveErrors)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.PropertyErrorIcon.Visibility)
                    .DisposeWith(d);

                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.ErrorString)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.PropertyErrorIcon.ToolTip)
                    .DisposeWith(d);

                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.HasWarnings)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.propertyWarningIcon.Visibility)
                    .DisposeWith(d);

                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.WarningsString)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.propertyWarningIcon.ToolTip)
                    .DisposeWith(d);

                // Setting IsChecked from the view model also raises Checked or Unchecked, which
                // feed the commands below.
                this.WhenAnyValue(v => v.ViewModel!.ScriptDocument.IsTrackingHover)
                    .BindTo(this, v => v.GoToTargetSelectionButton.IsChecked)
                    .DisposeWith(d);

                // Checking the button starts hover tracking and unchecking cancels it.
                this.GoToTargetSelectionButton.Events().Checked
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel!.ScriptDocument.StartTrackingHoveredStepCommand)
                    .DisposeWith(d);

                this.GoToTargetSelectionButton.Events().Unchecked
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel!.ScriptDocument.CancelTrackingHoveredStepCommand)
                    .DisposeWith(d);
            });
        }
    }
}
