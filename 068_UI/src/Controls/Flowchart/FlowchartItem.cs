/*
 * Base control for flowchart items that are recycled across view models. SetRealizedState binds a
 * view model and SetVirtualizedState releases it, and subclasses extend OnRealized and
 * OnVirtualized to add and remove their own subscriptions. Applying the template finds the parent
 * Flowchart and the template parts, syncs visibility and z-order, and starts an activation whose
 * disposables are released on Unloaded. View-model events are queued onto the control's dispatcher
 * before they touch the control. A click selects the view model only when press and release happen
 * at the same screen point.
 */
using System;
using System.ComponentModel;
using System.Numerics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ReactiveUI;
using UI.Behaviors;
using UI.Flowchart.Models;
using UI.Flowchart.ViewModels;
using Application = System.Windows.Application;
using Size = System.Drawing.Size;

namespace UI.Controls.Flowchart;

public abstract
class FlowchartItem<T> : Control, IFlowchartItem where T : FlowchartItemViewModel {
    
    public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
        nameof(ViewModel), typeof(T), typeof(FlowchartItem<T>), new FrameworkPropertyMetadata(default(T)));
    
    public static readonly DependencyProperty IsDragOverProperty = DependencyProperty.Register(
        nameof(IsDragOver), typeof(bool), typeof(FlowchartItem<T>), new FrameworkPropertyMetadata(default(bool)));

    public T ViewModel {
        get => (T) GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    public bool IsDragOver {
        get => (bool) GetValue(IsDragOverProperty);
        set => SetValue(IsDragOverProperty, value);
    }

    public FlowchartItemViewModel CurrentViewModel => ViewModel;

    /// <summary>
    /// After a realize this is the view model shown before the current one; after a virtualize it
    /// is the one just released.
    /// </summary>
    public FlowchartItemViewModel PreviousViewModel => _previousViewModel;
    
    public virtual RepositionBehavior RepositionBehavior { get; }
    
    protected Flowchart _flowchart;
    protected CompositeDisposable _bindingsDisposable;
    
    private protected bool _isTemplateApplied;
    private protected bool _isActivated;
    
    private Point _mouseDownPos;
    /// <summary>
    /// Guards both state setters, so a repeated call to the same setter changes nothing.
    /// </summary>
    private VirtualizationState _virtualizationState;
    
    private FlowchartItemViewModel _previousViewModel;

    protected
    FlowchartItem() {
        Focusable = true;

        Loaded      += HandleLoaded;
        Unloaded    += HandleUnloaded;
        MouseDown   += HandleMouseDown;
        MouseUp     += HandleMouseUp;
    }
    
    public
    void SetRealizedState(FlowchartItemViewModel newViewModel) {
        // A realized item returns here, so binding a different view model needs a virtualize call
        // first.
        if (_virtualizationState == VirtualizationState.Realized)
            return;

        _virtualizationState        = VirtualizationState.Realized;
        // If the control was virtualized, ViewModel is null here and the earlier previous view
        // model is kept.
        _previousViewModel          = ViewModel ?? _previousViewModel;
        DataContext                 = newViewModel; // The data context needs to be set before the OnRealized call(s)!
        ViewModel                   = (T) newViewModel;
        ViewModel.IsDisplayed       = true;
        
        OnRealized();
    }
    
    public
    void SetVirtualizedState() {
        if (_virtualizationState == VirtualizationState.Virtualized)
            return;

        _virtualizationState        = VirtualizationState.Virtualized;
        _previousViewModel          = ViewModel;
        
        // With no view model there are no handlers to remove, so only the state and the previous
        // reference change.
        if (ViewModel == null)
            return;
        
        ViewModel.IsDisplayed       = false;
        
        OnVirtualized();
        
        // These must only be called after the OnVirtualized call(s)!
        DataContext                 = null;
        ViewModel                   = default(T);
    }
    
    public override
    void OnApplyTemplate() {
        base.OnApplyTemplate();
        _flowchart = this.FindVisualAncestor<Flowchart>();
        FindTemplateParts();
        _isTemplateApplied = true;
        // The template and the view model can arrive in either order; whichever comes second does
        // the sync, here or through the template check in OnRealized.
        if (ViewModel != null)
            SyncPropertiesWithViewModel();
        
        // Loaded also calls Activate; the template and activation guards make whichever call comes
        // second do nothing.
        Activate();
    }
    
    private protected virtual void FindTemplateParts() {}
    
    private protected virtual void OnActivate(CompositeDisposable d) {}
    
    private protected virtual void OnDeactivate() {}
    
    private protected virtual
    void OnRealized() {
        if (_isTemplateApplied)
            SyncPropertiesWithViewModel();
        
        // A view model that is not visible leaves the control hidden, as OnVirtualized left it.
        if (ViewModel.IsVisible)
            Visibility          = Visibility.Visible;
        IsHitTestVisible        = true;
        
        ViewModel.PropertyChanged += HandleViewModelPropertyChanged;
        ViewModel.BoundsChanged   += HandleViewModelBoundsChanged;
    }
    
    private protected virtual
    void OnVirtualized() {
        Visibility              = Visibility.Hidden;
        IsHitTestVisible        = false;
        
        ViewModel.PropertyChanged -= HandleViewModelPropertyChanged;
        ViewModel.BoundsChanged   -= HandleViewModelBoundsChanged;
    }
    
    private protected virtual
    void ViewModelPropertyChanged(PropertyChangedEventArgs e) {
        if (e.PropertyName == nameof(ViewModel.IsVisible))
            Visibility          = ViewModel.IsVisible ? Visibility.Visible : Visibility.Hidden;
        if (e.PropertyName == nameof(ViewModel.ZIndex))
            Panel.SetZIndex(this, ViewModel.ZIndex);
    }
    
    private protected virtual
    void UpdateBounds(BoundsChangedEventArgs e) {}
    
    private protected virtual
    void SyncPropertiesWithViewModel() {
        Visibility              = ViewModel.IsVisible ? Visibility.Visible : Visibility.Hidden;
        Panel.SetZIndex(this, ViewModel.ZIndex);
    }
    
// Event Handlers

    private
    void Activate() {
        if (!_isTemplateApplied || _isActivated)
            return;
        // A new container is made on each activation because the previous one was disposed on
        // deactivation.
        _bindingsDisposable = new CompositeDisposable();
        
        OnActivate(_bindingsDisposable);

        _isActivated = true;
    }

    private
    void Deactivate() {
        // Unloaded can arrive before any activation, when no container exists yet.
        _bindingsDisposable?.Dispose();
        
        OnDeactivate();
        
        _isActivated = false;
    }
    
    private
    void HandleLoaded(object sender, RoutedEventArgs e) {
        Activate();
    }

    private
    void HandleUnloaded(object sender, RoutedEventArgs e) {
        Deactivate();
    }
    
    private
    void HandleMouseDown(object sender, MouseButtonEventArgs e) {
        // Marking the press handled keeps it from reaching the elements that contain this control.
        e.Handled = true;
        // Stored in screen coordinates so the release can be compared against it even if the
        // control moved.
        _mouseDownPos = this.PointToScreen(e.GetPosition(this));
    }

    private async
    void HandleMouseUp(object sender, MouseButtonEventArgs e) {
        // The match must be exact: a press at (100,50) and a release at (101,50) returns here
        // without selecting.
        if (ViewModel == null || _mouseDownPos != this.PointToScreen(e.GetPosition(this)))
            return;
        // Passes whether either Ctrl key is held as the command's argument.
        await ViewModel.SelectCommand.Execute(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
    }

    
// These methods need to be marshalled as the flowchart splits up the work among workers. The viewmodel
// that the view updates will be on a different thread than the one that the view will be accessing when
// reporting updates.
// IMPORTANT: Do NOT use the IsDispatcherThread method, as the create and removal of a window will be on the UI thread. 
// This can cause issues with it's the bindings not being created when the window is initially shown.

    private
    void HandleViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e) {
        // The check runs when the queued call executes, dropping notifications from a view model
        // that was swapped out in the meantime.
        Dispatcher.BeginInvoke(() => { if (ReferenceEquals(sender, ViewModel)) ViewModelPropertyChanged(e); });
    }

    private
    void HandleViewModelBoundsChanged(object? sender, BoundsChangedEventArgs e) {
        // BeginInvoke queues the update on the control's dispatcher and returns without waiting
        // for it.
        Dispatcher.BeginInvoke(() => { UpdateBounds(e); });
    }
}
