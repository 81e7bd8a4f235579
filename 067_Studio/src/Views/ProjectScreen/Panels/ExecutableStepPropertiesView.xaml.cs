/*
 * Shows and edits one executable step's settings in a WPF panel. Inside WhenActivated it binds the
 * step view model to the name box, the enable checkbox, the option list, the input and output
 * property lists, and the exception-handling and auto-close controls, and disposes every
 * subscription with the activation scope. When the view is nested in a StepPropertiesPanelView, it
 * uses that panel's script document for two things: opening scripts, and letting GoTo-type steps
 * pick a target by hovering and then navigate to it. For RegEx steps, a modal assistant dialog can
 * write a result back into one property value.
 */
#region

using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using BR.Abstractions;
using VALVINOR.BaseActivities;
using VALVINOR.Core.Base;
using VALVINOR.Enums;
using VALVINOR.Logic;
using VALVINOR.Logic.Steps;
using CodeContractor.FeatureManagement;
using Gma.System.MouseKeyHook;
using EVVIVIO.FeatureFlags;
using Splat;
using Studio.Assistive;
using Studio.Extensions;
using Studio.GPT.Serializer;
using Studio.Project.Controls.Editors.EditorPool;
using Studio.ViewModels.GPT.Assistant;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Views.GPT.Assistant;
using UI;
using UI.Converters;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Button = UI.Controls.RaldeVoButton;
using ListBox = System.Windows.Controls.ListBox;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

#endregion

namespace Studio.Views.ProjectScreen.Panels;

/// <summary>
///     Interaction logic for ExecutableStepPropertiesView.xaml
/// </summary>
[ViewContract("StepProperties")]
[FeatureAttribute(Features.StepOptions)]
public partial class ExecutableStepPropertiesView : ReactiveUserControl<ExecutableStep>
{
    public ExecutableStepPropertiesView()
    {
        InitializeComponent();

        // The combo boxes hold display strings rather than enum values, so the two-way bindings
        // further down convert each selection back to the enum.
        ExceptionHandlingModeComboBox.ItemsSource = EnumHelper.GetDisplayValues(typeof(ExceptionHandlingMode));
        autoCloseModeComboBox.ItemsSource = EnumHelper.GetDisplayValues(typeof(AutoCloseMode));

        this.WhenActivated(d =>
        {
            //Bind SetTipTitle
            this.OneWayBind(ViewModel,
                    vm => vm.TipTitle, v => v.StepTipTitle.Text)
                .DisposeWith(d);

            //Bind SetTipText
            this.OneWayBind(ViewModel,
                    vm => vm.TipText, v => v.StepTipText.Text)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.StepOptions,
                    v => v.StepOptionsListBox.ItemsSource)
                .DisposeWith(d);

            this.Bind(ViewModel,
                vm => vm.SelectedOptionItem, v => v.StepOptionsListBox.SelectedItem).DisposeWith(d);

            // Binds a bool to Visibility through ReactiveUI's binding converters, so the option
            // list collapses whenever it has no items.
            this.WhenAnyValue(v => v.StepOptionsListBox.HasItems).BindTo(this, v => v.StepOptionsListBox.Visibility)
                .DisposeWith(d);

            // Throttles the pushes to the view model by 500 ms on the UI thread, so the step name
            // is updated only after typing pauses, not on every keystroke.
            this.Bind(ViewModel,
                vm => vm.Text, v => v.StepNameTextBox.Text,
                TimeSpan.FromMilliseconds(500), RxApp.MainThreadScheduler).DisposeWith(d);

            this.Bind(ViewModel,
                vm => vm.EnableStatus, v => v.StepEnabledCheckBox.IsChecked).DisposeWith(d);

            this.OneWayBind(ViewModel,
                    vm => vm.CanBeDeleted, v => v.StepEnabledCheckBox.Visibility)
                .DisposeWith(d);

            // The ancestor is looked up after activation because the view is in the visual tree by
            // then; if it is null, the script-opening and GoTo controls stay unbound.
            var parent = this.FindVisualAncestor<StepPropertiesPanelView>();

            this.OneWayBind(ViewModel,
                    vm => vm.ActivityType, v => v.OpenScriptButton.Visibility,
                    type => type == typeof(ExecuteScript) ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(d);

            if (parent != null)
            {
                // Clicks are mapped to Unit to match the command's input type.
                OpenScriptButton.Events().Click
                    .Select(x => Unit.Default)
                    .InvokeCommand(parent,
                     x => x.ViewModel.ScriptDocument.OpenScriptInNewTab)
                    .DisposeWith(d);

                // WhenAnyObservable re-subscribes whenever the panel's ViewModel or ScriptDocument
                // changes, so the button tracks the current command's CanExecute.
                parent
                    .WhenAnyObservable(x => x.ViewModel.ScriptDocument.OpenScriptInNewTab.CanExecute)
                    .BindTo(this, v => v.OpenScriptButton.IsEnabled)
                    .DisposeWith(d);
            }
            
            this.GetStepTitleFocusObservable()
                .Subscribe(_ =>
                {
                    if (this.FindLogicalChild("StepNameTextBox") is TextBox textBox)
                    {
                        textBox.FocusAndMoveCaret();
                    }
                })
                .DisposeWith(d);

            // Switch drops the previous click subscription each time TipTitle changes. For
            // example, if the title changes from "Open" to "Save", the next click fills in "Save".
            this.WhenAnyValue(x => x.ViewModel.TipTitle)
                .Select(title =>
                    FillTitleButton
                        .Events().Click
                        .Select(_ => title))
                .Switch()
                .Subscribe(title =>
                {
                    StepNameTextBox.Text = title;
                    // Puts the caret after the last character of the filled-in title before
                    // focusing the box.
                    StepNameTextBox.CaretIndex = title.Length;
                    StepNameTextBox.Focus();
                })
                .DisposeWith(d);

            // Rebuilds the visible input list whenever the collection or any item's IsVisible
            // changes. Items are sorted by their property's position in ViewModel.Properties: with
            // Properties [A, B, C] and visible values C and A, the order becomes A, C. A name not
            // found gives index -1 and sorts first. Batches of more than 50 changes reset the list
            // instead of moving items.
            this.WhenAnyValue(v => v.ViewModel.InPropertyValues)
                .Select(values => values.AsObservableChangeSet())
                .Switch()
                .AutoRefresh(spv => spv.IsVisible)
                .Filter(spv => spv.IsVisible)
                .Sort(SortExpressionComparer<StepPropertyValue>
                    .Ascending(spv => ViewModel.Properties.Select(p => p.Name).IndexOf(spv.Property.Name)), resetThreshold: 50)
                .ToCollection()
                .BindTo(this, v => v.InProperties.ItemsSource)
                .DisposeWith(d);

            this.WhenAnyValue(v => v.InProperties.HasItems)
                .BindTo(this, v => v.InPropertiesPanel.Visibility)
                .DisposeWith(d);

            if (parent != null)
            {
                BindGoToStepControls(parent, d);
            }
            
            this.OneWayBind(ViewModel, vm => vm.IsGptAssisted, v => v.GptAssistPanel.Visibility)
                .DisposeWith(d);

            GptAssistButton.Events().Click.Subscribe(_ =>
                {
                    // The dialog work is scheduled on the UI thread because it creates windows and
                    // touches controls.
                    Observable.Start(async () =>
                    {
                        string openedValue = string.Empty;
                        Func<StepPropertyValue, bool> compareProperty = null;
                        // RegEx is the only activity handled here; every other activity name ends
                        // in an exception before any dialog is created.
                        switch (ViewModel.ActivityType.Name)
                        {
                            case "RegEx":                              
                                openedValue = GetInPropertyString("IncomingString");
                                compareProperty = spv => spv.Property.Name == "RegExpression";
                                break;
                            case "ExecuteCSCode":
                                throw new NotSupportedException();
                            default:
                                throw new ArgumentOutOfRangeException(nameof(ViewModel.ActivityType.Name));
                        }
                        
                        // The callback passed to the assistant writes its result into the step's
                        // property matched by compareProperty, which is RegExpression for RegEx
                        // steps.
                        AssistantMainViewModel vm = new AssistantMainViewModel((value => ViewModel.PropertyValues.FirstOrDefault(compareProperty).Value = value))
                        {
                            InPropertyString = openedValue
                        };
                        // The serializer is given the assistant's GUID before the dialog opens.
                        Locator.Current.GetService<IGptSerializer>().SetPathEnd(vm.GUID);
                        var view = new AssistantMainView { ViewModel = vm, Owner = this.GetWindow() };
                        MainWindow mw = this.GetWindow<MainWindow>();
                        // ShowDialog blocks until the assistant closes, so the main window stays
                        // blurred for exactly that time.
                        mw.BlurEffect();
                        view.ShowDialog();
                        mw.UnBlurEffect();
                    }, RxApp.MainThreadScheduler);
                }).DisposeWith(d);
            
            // Same pipeline as the input list, applied to output values and ordered by the same
            // ViewModel.Properties positions.
            this.WhenAnyValue(v => v.ViewModel.OutPropertyValues)
                .Select(values => values.AsObservableChangeSet())
                .Switch()
                .AutoRefresh(spv => spv.IsVisible)
                .Filter(spv => spv.IsVisible)
                .Sort(SortExpressionComparer<StepPropertyValue>
                    .Ascending(spv => ViewModel.Properties.Select(p => p.Name).IndexOf(spv.Property.Name)), resetThreshold: 50)
                .ToCollection()
                .BindTo(this, v => v.OutProperties.ItemsSource)
                .DisposeWith(d);

            this.WhenAnyValue(v => v.OutProperties.HasItems)
                .BindTo(this, v => v.OutPropertiesPanel.Visibility)
                .DisposeWith(d);

            this.WhenAnyValue(v => v.ViewModel.AllowsExceptionHandling)
                .BindTo(this, v => v.ExceptionHandlingOptionsPanel.Visibility)
                .DisposeWith(d);
            
            // Converts in both directions between the enum and the display string held by the
            // combo box.
            this.Bind(ViewModel, vm => vm.ExceptionHandlingMode, v => v.ExceptionHandlingModeComboBox.SelectedItem, EnumHelper.GetDisplayValue<ExceptionHandlingMode>, o => EnumHelper.ConvertFromDisplayValue<ExceptionHandlingMode>((string)o))
                .DisposeWith(d);
            
            // The retry-count label and editor share one converter, so they appear together only
            // for RetryOnAllErrors.
            this.OneWayBind(ViewModel, vm => vm.ExceptionHandlingMode, v => v.ExceptionHandlingModeRetryCountLabel.Visibility, ConvertExceptionHandlingModeToVisibility)
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, vm => vm.ExceptionHandlingMode, v => v.ExceptionHandlingModeRetryCountUpDown.Visibility, ConvertExceptionHandlingModeToVisibility)
                .DisposeWith(d);
            
            this.Bind(ViewModel, vm => vm.RetryCount, v => v.ExceptionHandlingModeRetryCountUpDown.Value)
                .DisposeWith(d);
            
            // The feature flag is read once per activation; when it is off, the auto-close section
            // is simply collapsed and left unbound.
            if (RpaFeatureManager.Default.IsEnabled(Features.ClosingAppsAndWindows))
            {
                this.WhenAnyValue(v => v.ViewModel.HaveObjectsToClose)
                                   .BindTo(this, v => v.autoClose.Visibility)
                                   .DisposeWith(d);

                this.Bind(ViewModel, vm => vm.AutoCloseMode, v => v.autoCloseModeComboBox.SelectedItem, EnumHelper.GetDisplayValue<AutoCloseMode>, o => EnumHelper.ConvertFromDisplayValue<AutoCloseMode>((string)o))
                    .DisposeWith(d);
            }
            else
            {
                autoClose.Visibility = Visibility.Collapsed;
            }

            // On deactivation, pooled editors are returned, but only when the C# editor feature is
            // enabled.
            Disposable
                .Create(() =>
                {
                    if (RpaFeatureManager.Default.IsEnabled(Features.CsEditor))
                    {
                        EditorPool.ReturnAll();
                    }
                })
                .DisposeWith(d);
        });
    }

    private void GoToKnowledgeButtonClicked(object sender, RoutedEventArgs e)
    {
        KnowledgeBaseManager.OpenActivityPage(ViewModel.ActivityType);
    }

    /// <summary>
    /// Wires the hover-to-pick-target controls for GoTo activities to the parent panel's script
    /// document. The picked step's Id is stored in the step's GUID property value, which later
    /// drives both the presence check and navigation.
    /// </summary>
    private void BindGoToStepControls(StepPropertiesPanelView stepPropertiesPanelView, CompositeDisposable d)
    {
        IObservable<bool> isGoToStepActivity = this
            .WhenAnyValue(v => v.ViewModel.ActivityType)
            .Select(type => type.IsAssignableTo(typeof(GoToBase)));
        
        // Without a script document nothing is bound, so all the step-selector buttons keep their
        // XAML defaults.
        var scriptDocument = stepPropertiesPanelView.ViewModel?.ScriptDocument;
        if (scriptDocument == null)
        {
            return;
        }

        // While hover tracking is active, the script document asks this view to take the hovered
        // step through this interaction.
        scriptDocument.GetHoveredStep
            .RegisterHandler(GetHoveredStepImpl)
            .DisposeWith(d);

        // Tracking stops on any of three events: Escape, the cancel button, or the go-to button.
        Observable
            .Merge(
                GetEscapeKeyObservable(),
                cancelStepSelectorButton
                    .Events()
                    .Click.Select(_ => Unit.Default),
                goToSelectedStepButton
                    .Events()
                    .Click.Select(_ => Unit.Default))
            .InvokeCommand(scriptDocument, doc => doc.CancelTrackingHoveredStepCommand)
            .DisposeWith(d);

        // Each button's visibility follows its command's CanExecute, so start and cancel show
        // depending on whether tracking can start or is running.
        scriptDocument.StartTrackingHoveredStepCommand.CanExecute
            .BindTo(this, v => v.stepSelectorButton.Visibility)
            .DisposeWith(d);

        scriptDocument.CancelTrackingHoveredStepCommand.CanExecute
            .BindTo(this, v => v.cancelStepSelectorButton.Visibility)
            .DisposeWith(d);

        stepSelectorButton.Events()
            .Click.Select(_ => Unit.Default)
            .InvokeCommand(scriptDocument, doc => doc.StartTrackingHoveredStepCommand)
            .DisposeWith(d);

        // For non-GoTo activities this emits nothing, leaving IsExecutableStepWithIdPresent
        // unchanged. For GoTo activities, every property value change starts a fresh search of the
        // current ScriptWalker for a step whose Id equals the stored GUID. It emits true first and
        // then whether a match was found; the GUID is read anew at each search.
        isGoToStepActivity
            .Select(isGoToStepActivity => !isGoToStepActivity
                ? Observable.Empty<bool>()
                : this
                .WhenAnyValue(v => v.ViewModel.PropertyValues)
                .Select(props => props.ToObservableChangeSet())
                .Switch()
                .AutoRefresh(property => property.Value)
                .Select(_ => scriptDocument
                    .WhenAnyValue(x => x.ScriptWalker)
                    .WhereNotNull()
                    .Select(sw => sw.FindAllStepsByCriteria(null, step => step.Id == GetStepGUID(), true))
                    .WhereNotNull()
                    .Select(steps => steps.SingleOrDefault() != null)
                    .StartWith(true))
                .Switch())
            .Switch()
            .BindTo(scriptDocument, doc => doc.IsExecutableStepWithIdPresent)
            .DisposeWith(d);

        scriptDocument
            .WhenAnyObservable(doc => doc.NavigateToExecutableStepByStepIdCommand.CanExecute)
            .BindTo(this, v => v.goToSelectedStepButton.IsEnabled)
            .DisposeWith(d);

        // The GUID is read at click time, so navigation uses whatever target is stored when the
        // button is pressed.
        goToSelectedStepButton.Events()
            .Click.Select(_ => GetStepGUID())
            .InvokeCommand(scriptDocument, doc => doc.NavigateToExecutableStepByStepIdCommand)
            .DisposeWith(d);
    }

    /// <summary>
    /// For non-GoTo activities it completes without setting an output. Otherwise it expects a
    /// property named GUID and stores the hovered step's Id in it.
    /// </summary>
    private IObservable<Unit> GetHoveredStepImpl(IInteractionContext<ExecutableStep, Unit> interaction)
    {
        if (!ViewModel.ActivityType.IsAssignableTo(typeof(GoToBase)))
        {
            return Observable.Return(Unit.Default);
        }

        ViewModel.PropertyValues.FirstOrDefault(spv => spv.Property.Name == "GUID")!.Value =
            interaction.Input.Id;
        interaction.SetOutput(Unit.Default);
        return Observable.Return(Unit.Default);
    }

    private string GetStepGUID()
    {
        // Returns the stored target Id; the cast expects the GUID value to be a string.
        return (string)ViewModel.PropertyValues.FirstOrDefault(spv => spv.Property.Name == "GUID")!.Value;
    }

    private static IObservable<Unit> GetEscapeKeyObservable()
    {
        // Observable.Using creates the system-wide keyboard hook on subscribe and disposes it on
        // unsubscribe, so the hook lives only while the bindings are active. Only Escape key-downs
        // pass through.
        return Observable.Using(() => Hook.GlobalEvents(),
                hookEvents => Observable.FromEventPattern<KeyEventHandler, KeyEventArgs>
                (handler => hookEvents.KeyDown += handler, handler => hookEvents.KeyDown -= handler))
            .Where(e => e.EventArgs.KeyCode == Keys.Escape)
            .Select(_ => Unit.Default);
    }
    
    private string GetInPropertyString(string name)
    {
        // Returns the property's Expression rather than its Value, so the assistant receives the
        // text as written in the step.
        return ViewModel.InPropertyValues.FirstOrDefault(spv => spv.Property.Name == name).Expression;
    }

    /// <summary>
    /// Only RetryOnAllErrors shows the retry controls; every other mode collapses them.
    /// </summary>
    private static Visibility ConvertExceptionHandlingModeToVisibility(ExceptionHandlingMode mode) =>
        mode == ExceptionHandlingMode.RetryOnAllErrors
            ? Visibility.Visible
            : Visibility.Collapsed;
}
