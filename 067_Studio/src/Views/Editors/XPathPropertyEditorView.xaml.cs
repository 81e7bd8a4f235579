/*
 * Code-behind for a WPF ReactiveUI view that edits an element locator. It shows the XPath text,
 * the node list and the attribute grid, and binds the commands that choose, repair, check and
 * screenshot elements. All bindings are made inside WhenActivated, so each subscription is
 * disposed when the view deactivates. Interactions raised by the view model are answered by
 * private handler methods that open windows, message boxes or highlights and then set the
 * interaction output. While CheckElements runs, the view dims itself and either hides its window
 * hierarchy or shows a busy indicator, and an Escape key hook invokes CancelCheckElements. The
 * hide-window toggle, seeded from ApplicationSettings, decides both which of those paths is used
 * and whether the Escape hook is global or limited to this application.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VALVINOR.XPath;
using Core.Extensions;
using DynamicData;
using DynamicData.Binding;
using Gma.System.MouseKeyHook;
using ReactiveUI;
using Studio.ViewModels.Editors;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UI;
using UI.Windows;
using Studio.Reactive;
using Core.Exceptions;
using UI.Core.Extensions;
using Studio.Project.Helpers;
using VisualProvider;
using UI.HighliteControl;
using Recorder;
using Recorder.ActivitySources.Recognition;
using Recorder.Elements.Controllers;
using Recorder.SelectionWindows;

using Studio.Settings;
using Recorder.UIElementTracking;

using Studio.LocalizationUI;

    namespace Studio.Views.Editors;

public partial class XPathPropertyEditorView : ReactiveUserControl<XPathPropertyEditorViewModel>
{
    /// <summary>
    /// Every binding below lives in the WhenActivated block, so nothing is subscribed until the
    /// control is activated, and everything added to d is torn down together on deactivation.
    /// </summary>
    public XPathPropertyEditorView()
    {
        // Must run first because it creates the named controls (ResultXPathTextBox, GridTree,
        // busyIndicator and so on) that the bindings below reference.
        InitializeComponent();

        // Binding view to viewModel
        this.WhenActivated(
           (
               CompositeDisposable d
           ) =>
        {
            // The bind is one-way, so the result text box only displays the XPath held by
            // XPathSettings and typed text never flows back to the view model.
            this.OneWayBind(ViewModel,
                   vm => vm.XPathSettings.XPath,
                   v => v.ResultXPathTextBox.Text)
               .DisposeWith(d);

            // Binding Show UI Tree settings
            this.OneWayBind(ViewModel,
                   vm => vm.IsVisualTreeAvailable,
                   v => v.ShowUITreeCheckBox.IsEnabled)
               .DisposeWith(d);
            // Two-way, so ticking the box sets IsVisualTreeVisible, and a change made by the view
            // model updates the check mark.
            this.Bind(ViewModel,
                   vm => vm.IsVisualTreeVisible,
                   v => v.ShowUITreeCheckBox.IsChecked)
               .DisposeWith(d);
            // The bool is mapped to Visibility by ReactiveUI's built-in converter, so false
            // collapses the tree panel.
            this.OneWayBind(ViewModel,
                    vm => vm.IsVisualTreeVisible,
                    v => v.GridTree.Visibility)
                .DisposeWith(d);

            // Binding choose element button
            this.BindCommand(
                   ViewModel,
                   vm => vm.ChooseElement,
                   v => v.ChooseElementButton)
               .DisposeWith(d);
            // When the view model asks for an element to be picked, SelectVisualElementHandler
            // opens the selection window and returns the chosen element data.
            this.BindInteraction(
                    ViewModel,
                    vm => vm.SelectVisualElement,
                    SelectVisualElementHandler)
                .DisposeWith(d);
            // Exceptions from the ChooseElement command arrive here instead of being rethrown.
            // ObserveOnDispatcher moves the error box onto the UI thread, because the command may
            // fail on another thread.
            this.WhenAnyObservable(v => v.ViewModel.ChooseElement.ThrownExceptions)
                .ObserveOnDispatcher()
                .Subscribe(exception =>
                {
                    MessageBoxes.ShowError(this.GetWindow(),
                        string.Format(
                            Messages.MessageBox_ChooseElementException_ErrorText,
                            exception.Message),
                        Messages.MessageBox_ChooseElementException_Title);
                })
                .DisposeWith(d);

            // Binding repair element button
            this.BindCommand(
                   ViewModel,
                   vm => vm.RepairElement,
                   v => v.RepairElementButton)
               .DisposeWith(d);
            // Same error-reporting pattern as ChooseElement, with the repair-specific message and
            // title; the exception text is inserted into the format string.
            this.WhenAnyObservable(v => v.ViewModel.RepairElement.ThrownExceptions)
                .ObserveOnDispatcher()
                .Subscribe(exception =>
                {
                    MessageBoxes.ShowError(this.GetWindow(),
                        string.Format(Messages.MessageBox_RepairElementException_ErrorText,
                            exception.Message),
                        Messages.MessageBox_RepairElementException_Title);
                })
                .DisposeWith(d);

            // Binding check element button
            this.BindCommand(
                   ViewModel,
                   vm => vm.CheckElements,
                   v => v.CheckElementButton)
               .DisposeWith(d);
            // Same pattern for CheckElements failures, with its own message and title.
            this.WhenAnyObservable(v => v.ViewModel.CheckElements.ThrownExceptions)
                .ObserveOnDispatcher()
                .Subscribe(exception =>
                {
                    MessageBoxes.ShowError(this.GetWindow(),
                        string.Format(
                            Messages.MessageBox_XPathEditor_CheckElementsException_ErrorText,
                            exception.Message),
                        Messages.MessageBox_XPathEditor_CheckElementsException_Title);
                })
                .DisposeWith(d);
            // Highlight requests are handled on the task pool by HighlightElementsHandler, which
            // draws a frame around each found element.
            this.BindInteraction(
                    ViewModel,
                    vm => vm.HighlightElements,
                    HighlightElementsHandler)
                .DisposeWith(d);

            // Attributes analyze handler
            this.BindInteraction(
                    ViewModel,
                    vm => vm.ShowAnalyzeError,
                    ShowAnalyzeErrorHandler)
                .DisposeWith(d);

            // Expressions editor handler
            this.BindInteraction(
                    ViewModel,
                    vm => vm.ShowExpressionArgumentsEditor,
                    ShowExpressionArgumentsEditorHandler)
                .DisposeWith(d);

            // Hide window toggle button checked changes
            HideWindowToggleButton.IsChecked = ApplicationSettings.Default.HideWindowWhenXPathCheckIsActive;
            // The toggle is seeded from ApplicationSettings just above, so this stream's first
            // value already reflects the saved choice; an unchecked or null state selects the
            // NotChecked tooltip.
            this.WhenAnyValue(v => v.HideWindowToggleButton.IsChecked)
                // REPORT: For some reasons, the compiler doesn't see value with Nullable types non-null in a ternary operator, that's why GetValueOrDefault
                .Select(isChecked => (isChecked.HasValue && isChecked.GetValueOrDefault())
                    ? UIElements.PropertyEditor_ToggleWindowHiding_Checked
                    : UIElements.PropertyEditor_ToggleWindowHiding_NotChecked)
                .BindTo(this, v => v.HideWindowToggleButton.ToolTip)
                .DisposeWith(d);
            // The two icon resources must hold Geometry values; otherwise Cast throws when the
            // toggle changes.
            this.WhenAnyValue(v => v.HideWindowToggleButton.IsChecked)
                .Select(isChecked => (isChecked.HasValue && isChecked.GetValueOrDefault())
                    ? Resources["EyeOffOutlineIconData"]
                    : Resources["EyeOutlineIconData"])
                .Cast<Geometry>()
                .BindTo(this, v => v.HideWindowIconPath.Data)
                .DisposeWith(d);
            
            // While a check runs, the view is dimmed and Branch subscribes to the progress
            // observable, which either hides the windows or shows the busy indicator. When
            // IsExecuting turns false, the view returns to full opacity and the never-ending
            // placeholder is used instead.
            this
                .WhenAnyObservable(v => v.ViewModel.CheckElements.IsExecuting)
                .Do(SetBlurEffect)
                .Branch(
                    isExecuting => isExecuting,
                    _ => GetXPathCheckProgressObservable(),
                    _ => Observable.Never<Unit>())
                .Subscribe()
                .DisposeWith(d);
            // Escape presses are listened for only while CancelCheckElements can execute, and each
            // press invokes that command; otherwise Branch uses an observable that never fires.
            this
                .WhenAnyObservable(v => v.ViewModel.CancelCheckElements.CanExecute)
                .Branch(
                    canExecute => canExecute,
                    _ => GetXPathCheckCancelObservable(),
                    _ => Observable.Never<Unit>())
                .InvokeCommand(this, v => v.ViewModel!.CancelCheckElements)
                .DisposeWith(d);
            // A null count hides the status label and any number shows it, using the built-in
            // bool-to-Visibility conversion.
            this
                .WhenAnyObservable(v => v.ViewModel.CheckedElementsCount)
                .Select(count => count.HasValue)
                .BindTo(this, v => v.VisualElementsStatusLabel.Visibility)
                .DisposeWith(d);
            // Make label message about count of the checked elements
            this
                .WhenAnyObservable(v => v.ViewModel.CheckedElementsCount)
                .Where(count => count.HasValue)
                .Select(count =>
                    count.Value <= 0
                        ? UIElements.PropertyEditor_ElementsNotFound_Label
                        : UIElements.PropertyEditor_FoundedElements_Label + count)
                .BindTo(this, v => v.VisualElementsStatusLabel.Text)
                .DisposeWith(d);
            
            // Only the command is bound here; hiding and showing the window around the capture is
            // handled further down.
            this.BindCommand(
                    ViewModel,
                    vm => vm.TakeElementScreenShot,
                    v => v.TakeElementScreenShotButton)
                .DisposeWith(d);
            // The preview image is collapsed while no screenshot string exists and becomes visible
            // once ScreenShotBase64 is set.
            this.OneWayBind(ViewModel,
                    vm => vm.XPathSettings.ScreenShotBase64,
                    v => v.ElementImage.Visibility,
                    base64 => base64 is not null ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(d);
            // The Base64 string is decoded to raw bytes before ImageHelper.Create builds the
            // image; a null string clears the source.
            this.OneWayBind(ViewModel,
                    vm => vm.XPathSettings.ScreenShotBase64,
                    v => v.ElementImage.Source,
                    base64 => base64 is null ? null : ImageHelper.Create(Convert.FromBase64String(base64)))
                .DisposeWith(d);
            // Binding with ElementImage resizing
            this.WhenAnyValue(x => x.ElementImage.Source.Width)
                .BindTo(this, v => v.ElementImage.Width)
                .DisposeWith(d);
            // Together with the Width binding above, this sizes the image control to its source's
            // own dimensions, so a 120x40 capture is shown at 120x40 units.
            this.WhenAnyValue(v => v.ElementImage.Source.Height)
                .BindTo(this, v => v.ElementImage.Height)
                .DisposeWith(d);
            
            // Hide the window while the element screenshot is taken
            IObservable<bool> screenShotIsExecuting = this
                .WhenAnyObservable(v => v.ViewModel.TakeElementScreenShot.IsExecuting)
                .Skip(1)
                .ObserveOnDispatcher();
            
            // The Skip(1) above drops the initial IsExecuting value, so activation itself neither
            // hides nor shows the window. This subscription hides the window when a capture
            // starts, so the editor is not in the screenshot.
            screenShotIsExecuting
                .Where(isExecuting => isExecuting)
                .Do(_ =>
                {
                    // Runs on the dispatcher because of ObserveOnDispatcher above, which the
                    // window call requires.
                    this.GetWindow().Hide();
                    return;
                })
                .Subscribe()
                .DisposeWith(d);
            // The second subscription to the same stream brings the window back once the capture
            // finishes, whether it succeeded or not.
            screenShotIsExecuting
                .Where(isExecuting => !isExecuting)
                .Do(_ =>
                {
                    this.GetWindow().Show();
                    return;
                })
                .Subscribe()
                .DisposeWith(d);

            // Binding region selection in screen shot mode interaction
            this.BindInteraction(
                    ViewModel,
                    vm => vm.SelectScreenRegion,
                    SelectScreenRegionHandler)
                .DisposeWith(d);

            // Nodes binding
            this.OneWayBind(ViewModel,
                    vm => vm.XPathSettings.Nodes,
                    v => v.XPathNodesListView.ItemsSource)
                .DisposeWith(d);

            // Selection changed
            this
                .WhenAnyValue(v => v.ViewModel)
                .CombineLatest(XPathNodesListView
                    .Events()
                    .SelectionChanged,
                    (vm, args) => (vm, args))
                .Subscribe(tuple =>
                {
                    (XPathPropertyEditorViewModel? vm, SelectionChangedEventArgs? args) = tuple;
                    // ViewModel can be null before one is assigned, and selection changes are
                    // ignored until then.
                    if (vm is null)
                        return;

                    // The list view's own selection is mirrored into vm.SelectedNodes change by
                    // change. Added items are appended and removed items are dropped, so selecting
                    // A then Ctrl-clicking B leaves {A, B}. Each item is cast to XPathNode by the
                    // foreach.
                    if (args.AddedItems is not null)
                        foreach (XPathNode node in args.AddedItems)
                            vm.SelectedNodes.Add(node);

                    // Deselected nodes are removed one by one, so the view model's collection
                    // stays in step with the list's multi-selection.
                    if (args.RemovedItems is not null)
                        foreach (XPathNode node in args.RemovedItems)
                            vm.SelectedNodes.Remove(node);
                }).DisposeWith(d);

            // Node operations
            this.BindCommand(
                    ViewModel,
                    vm => vm.AddNode,
                    v => v.AddNodeButton)
                .DisposeWith(d);
            // RemoveNode is bound to the button here and also triggered by the Delete key on the
            // list below.
            this.BindCommand(
                    ViewModel,
                    vm => vm.RemoveNode,
                    v => v.RemoveNodeButton)
                .DisposeWith(d);
            // MoveUp and MoveDown are plain command bindings; their availability is decided by the
            // view model's CanExecute.
            this.BindCommand(
                    ViewModel,
                    vm => vm.MoveUp,
                    v => v.MoveUpButton)
                .DisposeWith(d);
            this.BindCommand(
                    ViewModel,
                    vm => vm.MoveDown,
                    v => v.MoveDownButton)
                .DisposeWith(d);
            // Delete in the node list runs RemoveNode. Marking the event handled stops the list
            // view from processing the key further.
            this.XPathNodesListView.Events()
                .KeyDown
                .Where(e => e.Key == Key.Delete)
                .Do(e => e.Handled = true)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel!.RemoveNode)
                .DisposeWith(d);
            // The context-menu control is bound to SwitchEnableXPathNote, so choosing it runs that
            // command.
            this.BindCommand(
                    ViewModel,
                    vm => vm.SwitchEnableXPathNote,
                    v => v.ContextMenuListView)
                .DisposeWith(d);

            // Nodes attributes binding
            this
                .WhenAnyValue(v => v.ViewModel.SelectedNodes)
                .WhereNotNull()
                .Select(nodes => nodes.ToObservableChangeSet())
                .Switch()
                .AutoRefresh(node => node.Attributes)
                .ToCollection()
                .Select(nodes => nodes.Count == 1
                    ? nodes.First().Attributes
                    : null)
                .BindTo(this, v => v.XPathNodeAttributesDataGrid.ItemsSource)
                .DisposeWith(d);
            // The block above gives the attribute grid an ItemsSource only when exactly one node
            // is selected, and null for zero or several nodes. AutoRefresh re-emits when that
            // node's Attributes property is replaced. The grid's selected row is synced both ways
            // with SelectedAttribute.
            this.Bind(ViewModel,
                    vm => vm.SelectedAttribute,
                    v => v.XPathNodeAttributesDataGrid.SelectedItem)
                .DisposeWith(d);
            // The grid is editable only when exactly one node is selected and that node is
            // enabled. Switch drops the old subscription whenever SelectedNodes is replaced by a
            // new collection.
            this
                .WhenAnyValue(v => v.ViewModel.SelectedNodes)
                .WhereNotNull()
                .Select(nodes => nodes.ToObservableChangeSet())
                .Switch()
                .ToCollection()
                .Select(nodes => nodes.Count == 1 && nodes.First().IsEnabled)
                .BindTo(this, v => v.XPathNodeAttributesDataGrid.IsEnabled)
                .DisposeWith(d);
            // Attributes operations
            this.BindCommand(
                    ViewModel,
                    vm => vm.AddAttribute,
                    v => v.AddAttributeButton)
                .DisposeWith(d);
            // RemoveAttribute acts on the attribute chosen through the SelectedAttribute binding
            // above.
            this.BindCommand(
                    ViewModel,
                    vm => vm.RemoveAttribute,
                    v => v.RemoveAttributeButton)
                .DisposeWith(d);
            // PreviewKeyDown sees Delete before the DataGrid does. The OriginalSource test limits
            // the shortcut to a focused cell, so Delete inside an editing text box still deletes
            // characters. Marking it handled keeps the grid from applying its own Delete
            // behaviour.
            this.XPathNodeAttributesDataGrid.Events()
                .PreviewKeyDown
                .Where(e => e.Key == Key.Delete
                            && e.OriginalSource is System.Windows.Controls.DataGridCell)
                .Do(e => e.Handled = true)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel!.RemoveAttribute)
                .DisposeWith(d);
            
            // Visual tree visibility handler
            this.WhenAnyValue(v => v.ViewModel!.VisualElementTreeBrowser)
                .Replay(1)
                .RefCount()
                .BindTo(this, v => v.VisualElementTreeBrowserView.ViewModel)
                .DisposeWith(d);
            
            // Exchange XPathEditor mode ( simple editor / full editor mode ) interaction
            this.BindInteraction(
                    ViewModel,
                    model => model.ConfirmSwitchEditor,
                    ConfirmSwitchEditor)
                .DisposeWith(d);
            
            // Элементы VisualTree'а показываем только при активированном UI Tree'е
            this.OneWayBind(ViewModel,
                    vm => vm.IsVisualTreeVisible,
                    v => v.VisualTreeElementColorHintPanel.Visibility)
                .DisposeWith(d);
            // Rearranges the two panels. With the tree visible, both share column 4, with nodes in
            // row 3 above attributes in row 5. Without the tree, nodes take column 2 and
            // attributes column 4, side by side, each spanning rows 3 to 5. Margins are switched
            // so that the outer edges get the 4-unit gap in each layout.
            this.WhenAnyValue(v => v.ViewModel!.IsVisualTreeVisible)
                .Subscribe(isVisible =>
                {
                    if (isVisible)
                    {
                        Grid.SetRow(ElementsGrid, 3);
                        Grid.SetColumn(ElementsGrid, 4);
                        Grid.SetRowSpan(ElementsGrid, 1);
                        Grid.SetRow(AttributesGrid, 5);
                        Grid.SetRowSpan(AttributesGrid, 1);
                        Grid.SetColumn(AttributesGrid, 4);
                        ElementsGrid.Margin = new Thickness(0, 4, 4, 0);
                        AttributesGrid.Margin = new Thickness(0, 0, 4, 4);
                        return;
                    }

                    Grid.SetRow(ElementsGrid, 3);
                    Grid.SetColumn(ElementsGrid, 2);
                    Grid.SetRowSpan(ElementsGrid, 3);
                    Grid.SetRow(AttributesGrid, 3);
                    Grid.SetRowSpan(AttributesGrid, 3);
                    Grid.SetColumn(AttributesGrid, 4);
                    ElementsGrid.Margin = new Thickness(4, 4, 0, 4);
                    AttributesGrid.Margin = new Thickness(0, 4, 4, 4);
                }).DisposeWith(d);
        });
    }

    /// <summary>
    /// Only an explicit true counts; an unchecked or indeterminate (null) toggle keeps windows
    /// visible and uses the application-only key hook.
    /// </summary>
    internal bool ShouldHideWindow => HideWindowToggleButton.IsChecked is true;

    /// <summary>
    /// Runs on the main thread scheduler because it creates a window. The selection window is owned
    /// by this editor's window, and the element data returned by SelectElementAsync becomes the
    /// interaction output.
    /// </summary>
    private IObservable<Unit> SelectVisualElementHandler(
        IInteractionContext<VisualSelectorParams, VisualElementData> context) =>
        Observable
            .StartAsync(async () =>
            {
                VisualElementData data = await new VisualProviderSelectionWindow(context.Input.Provider)
                {
                    Owner = this.GetWindow()
                }.SelectElementAsync(context.Input.SelectorOptions);
                context.SetOutput(data);
            }, RxApp.MainThreadScheduler);

    /// <summary>
    /// Runs on the task pool, so the busy text is updated through the Dispatcher at Background
    /// priority rather than touched directly.
    /// </summary>
    private IObservable<Unit> HighlightElementsHandler(
            IInteractionContext<XPathPropertyEditorViewModel.HighlightOptions, Unit> context) =>
            Observable.Start(() =>
            {
                Dispatcher
                    .InvokeAsync(
                        () => busyIndicator.busyIndicatorTextBlock.Text = UIElements.PropertyEditor_LoadingStatus_ElementsHighlighting,
                        DispatcherPriority.Background);

                int highlightDuration_ms = context.Input.HighlightDurationMilliseconds;
                // Each element's screen rectangle is looked up; the DPI-aware interface is tested
                // first, so an element implementing both uses the DPI-aware rectangle.
                foreach (IVisualElement element in context.Input.Elements)
                {
                    Nullable<System.Drawing.Rectangle> rect = element switch
                    {
                        IDpiAwareVisualElementBounds dpiAware => dpiAware.GetDpiAwareRectangle(),
                        IVisualElementBounds bounds => bounds.GetRectangle(),
                        _ => null,
                    };
                    // With no rectangle, or an empty one, the element falls back to its own
                    // Highlight method for the same duration.
                    if (rect is null || rect == Rectangle.Empty)
                    {
                        // If we can't extract an rectangle from an element - we highlight him using itself method
                        element.Highlight(TimeSpan.FromMilliseconds(highlightDuration_ms));
                        continue;
                    }

                    // Each framed highlight runs in its own fire-and-forget task, so all elements
                    // light up together, and the loop does not wait for any of them.
                    Task.Run(async () =>
                    {
                        ElementHighlighter elementHighlighter = new();
                        try
                        {
                            elementHighlighter.Resume();
                            // The frame is labelled with the element's ControlType property, or
                            // "*" when that property is null.
                            elementHighlighter.Show(rect.Value, element.GetProperty("ControlType") ?? "*", highlightDuration_ms);
                            await Task.Delay(highlightDuration_ms);
                            elementHighlighter.Pause();
                        }
                        finally
                        {
                            // The highlighter is disposed even if Show or the delay throws.
                            elementHighlighter.Dispose();
                        }
                    });
                }

                // The output is set as soon as every highlight has been started, not when they
                // end, so the view model resumes while frames are still visible.
                context.SetOutput(Unit.Default);
            }, RxApp.TaskpoolScheduler);

    /// <summary>
    /// Shows one fixed error message, titled with the Check button's caption, then completes the
    /// interaction; the error collection passed in is not read here.
    /// </summary>
    private IObservable<Unit> ShowAnalyzeErrorHandler(
                IInteractionContext<ReadOnlyCollection<VALVINOR.XPath.Errors.XPathAttributeError>, Unit> context) =>
                Observable.Start(() =>
                {
                    MessageBoxes.ShowError(
                        this.GetWindow(),
                        Messages.MessageBox_XPathEditor_AttributesErrors,
                        UIElements.PropertyEditor_CheckXPATH_Button);

                    // Finish interaction
                    context.SetOutput(Unit.Default);
                }, RxApp.MainThreadScheduler);

    /// <summary>
    /// Opens the expression arguments editor as a modal dialog and returns true only if the editor
    /// accepted its changes.
    /// </summary>
    private IObservable<Unit> ShowExpressionArgumentsEditorHandler(
                    IInteractionContext<ExpressionArgumentsEditorViewModel, bool?> context) =>
                    Observable.Start(() =>
                    {
                        // Stays false unless AcceptChangesInteraction runs, so closing the window
                        // any other way reports false.
                        bool dialogResult = false;

                        var expressionArgumentsEditor = new ExpressionArgumentsEditorView()
                        {
                            ViewModel = context.Input
                        };
                        // The flag is set on the same view model instance that was passed in, so
                        // the caller sees this change.
                        expressionArgumentsEditor.ViewModel!.CanUseNonModalWindows = true;

                        Window editorWindow = new()
                        {
                            Owner = this.GetWindow(),
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Content = expressionArgumentsEditor,
                            ShowInTaskbar = false,
                            Width = 800,
                            Height = 500,
                        };

                        // Subscribe for the editor's view interactions
                        using (CompositeDisposable d = new())
                        {
                            // Close-confirmation requests are always answered true, so the editor
                            // closes without asking the user again.
                            expressionArgumentsEditor.ViewModel.ClosingEditorDialogInteraction.RegisterHandler(ctx =>
                            {
                                ctx.SetOutput(true);
                            }).DisposeWith(d);
                            expressionArgumentsEditor.ViewModel.ForceCloseEditorWindowInteraction.RegisterHandler(ctx =>
                            {
                                ctx.SetOutput(Unit.Default);
                            }).DisposeWith(d);
                            // ClosingEditorInteraction is likewise always answered true.
                            expressionArgumentsEditor.ViewModel.ClosingEditorInteraction.RegisterHandler(ctx =>
                            {
                                ctx.SetOutput(true);
                            }).DisposeWith(d);
                            // Accepting records the result first, then closes the window so
                            // ShowDialog returns. The close is marshalled through the application
                            // dispatcher.
                            expressionArgumentsEditor.ViewModel.AcceptChangesInteraction.RegisterHandler(ctx =>
                            {
                                dialogResult = true;
                                Application.Current.Dispatcher.Invoke(() => editorWindow.Close());
                                ctx.SetOutput(Unit.Default);
                            }).DisposeWith(d);

                            // Show it
                            editorWindow.ShowDialog();

                            // Finish interaction
                            context.SetOutput(dialogResult);
                        }

                    }, RxApp.MainThreadScheduler);

    /// <summary>
    /// Opens the region picker on the UI thread and passes its nullable rectangle through unchanged
    /// as the output.
    /// </summary>
    private IObservable<Unit> SelectScreenRegionHandler(IInteractionContext<Unit, Nullable<Rectangle>> context) =>
        Observable
            .Start(() =>
            {
                Rectangle? region = RegionPickerWindow.PickRegion();
                context.SetOutput(region);
            }, RxApp.MainThreadScheduler);

    /// <summary>
    /// Asks for confirmation before changing editor mode; only a Yes answer yields true, and No
    /// yields false.
    /// </summary>
    private IObservable<Unit> ConfirmSwitchEditor(IInteractionContext<Unit, bool> context)
        => Observable
            .Start(() =>
            {
                MessageBoxResult result = MessageBoxes.Show(
                    this.GetWindow(),
                    Messages.MessageBox_XPathEditor_ChangeMode_Message,
                    Messages.MessageBox_XPathEditor_ChangeMode_Caption,
                    MessageBoxButton.YesNo);
                context.SetOutput(result == MessageBoxResult.Yes);
            }, RxApp.MainThreadScheduler);

    /// <summary>
    /// Dims the whole view to half opacity while a check runs and restores full opacity afterwards.
    /// </summary>
    private void SetBlurEffect(bool enable) =>
        Opacity = enable ? 0.5 : 1.0;

    /// <summary>
    /// Produces an observable that never emits and exists for its side effects: subscribing applies
    /// the check-time UI, and ending the subscription undoes it.
    /// </summary>
    private IObservable<Unit> GetXPathCheckProgressObservable()
    {
        if (ShouldHideWindow)
        {
            // With hiding enabled, subscribing calls HideHierarchy on this window, passing the
            // main window, and the value it returns is used as the subscription's teardown.
            return Observable
                .Create<Unit>(observer => this.GetWindow()
                    .HideHierarchy(new[] { Application.Current.MainWindow }));
        }
        // Turn on element check status UI
        return Observable
            .Create<Unit>(observer =>
            {
                // InvokeAsync is used because the subscription may not start on the UI thread; it
                // sets the search status text and shows the busy indicator.
                Dispatcher.InvokeAsync(() =>
                    {
                        busyIndicator.busyIndicatorTextBlock.Text = UIElements.PropertyEditor_LoadingStatus_ElementsSearch;
                        busyIndicator.Visibility = Visibility.Visible;
                    },
                    DispatcherPriority.Normal);
                // The teardown collapses the busy indicator once the check's subscription ends.
                return Disposable.Create(() =>
                {
                    busyIndicator.Visibility = Visibility.Collapsed;
                });
            });
    }

    /// <summary>
    /// Observable.Using ties the key hook's lifetime to the subscription. A global hook is used
    /// when the windows are hidden, because the application then has no focused window; otherwise
    /// an application-level hook is enough. Only Escape key-downs pass through, each becoming one
    /// Unit.
    /// </summary>
    private IObservable<Unit> GetXPathCheckCancelObservable() =>
        Observable
            .Using(
                () => ShouldHideWindow
                    ? Hook.GlobalEvents()
                    : Hook.AppEvents(),
                hookEvents => Observable
                    .FromEventPattern<System.Windows.Forms.KeyEventHandler, System.Windows.Forms.KeyEventArgs>(
                        handler => hookEvents.KeyDown += handler,
                        handler => hookEvents.KeyDown -= handler))
            .Where(e => e.EventArgs.KeyCode == System.Windows.Forms.Keys.Escape)
            .Select(_ => Unit.Default);
}
