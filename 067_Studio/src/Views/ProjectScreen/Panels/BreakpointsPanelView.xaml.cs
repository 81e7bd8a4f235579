/*
 * Shows breakpoints in a grid and turns user actions into view-model commands. On activation it
 * binds the grid's items and selection and the remove-all button, and keeps a three-way radio
 * group in step with the display filter in both directions. Context-menu clicks, the Delete key
 * and double-clicks run the same remove and focus commands.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Panels.Enums;

namespace Studio.Views.ProjectScreen.Panels;

public partial class BreakpointsPanelView : ReactiveUserControl<BreakpointsPanelViewModel>
{
    public BreakpointsPanelView()
    {
        InitializeComponent();
        // Bindings are made in HandleActivation so they start with activation and end when its
        // disposable is disposed.
        this.WhenActivated(HandleActivation);
    }

    private void Menu_RemoveBreakpoint_Click(object sender, RoutedEventArgs e)
    {
        // Read once so the null check and the command call use the same instance.
        var viewModel = ViewModel;
        if (viewModel == null)
            return;

        // A single Unit makes InvokeCommand run the command once, and only if it can currently
        // execute.
        Observable.Return(Unit.Default).InvokeCommand(viewModel.RemoveBreakpointFromStep);
    }

    private void Menu_NavigateToStep_Click(object sender, RoutedEventArgs e)
    {
        var viewModel = ViewModel;
        if (viewModel == null)
            return;

        Observable.Return(Unit.Default).InvokeCommand(viewModel.FocusOnStep);
    }

    private void HandleActivation(CompositeDisposable d)
    {
        this.OneWayBind(ViewModel, vm => vm.Breakpoints, v => v.BreakpointsGrid.ItemsSource)
            .DisposeWith(d);
        
        // Two-way, so picking a row updates SelectedBreakpoint and a view-model change moves the
        // grid selection.
        this.Bind(ViewModel, vm => vm.SelectedBreakpoint, v => v.BreakpointsGrid.SelectedItem)
            .DisposeWith(d);
        
        this.BindCommand(ViewModel, vm => vm.RemoveAllBreakpoints, v => v.RemoveAll_Button)
            .DisposeWith(d);
        
        // Exactly one button ends up checked; for example, Project checks ProjectRadioButton and
        // unchecks the other two.
        this.WhenAnyValue(vm => vm.ViewModel.DisplayType)
            .Subscribe
            (
                displayType =>
                {
                    AllRadioButton.IsChecked = displayType == BreakpointDisplayType.All;
                    ProjectRadioButton.IsChecked = displayType == BreakpointDisplayType.Project;
                    ScriptRadioButton.IsChecked = displayType == BreakpointDisplayType.Script;
                }
            )
            .DisposeWith(d);
        
        // These handlers write the user's choice back, the reverse direction of the subscription
        // above.
        AllRadioButton.Checked += (s, e) => ViewModel!.DisplayType = BreakpointDisplayType.All;
        
        ProjectRadioButton.Checked += (s, e) =>  ViewModel!.DisplayType = BreakpointDisplayType.Project;
        
        ScriptRadioButton.Checked += (s, e) => ViewModel!.DisplayType = BreakpointDisplayType.Script;
        
        var gridEvents = BreakpointsGrid.Events();
        
        // Only Delete key releases pass the filter.
        gridEvents.KeyUp
            .Where(args => args.Key == Key.Delete)
            .Select(_ => Unit.Default)
            .InvokeCommand(this, v => v.ViewModel.RemoveBreakpointFromStep)
            .DisposeWith(d);
        
        // Every double-click on the grid requests focus, whatever was clicked.
        gridEvents.MouseDoubleClick
            .Select(_ => Unit.Default)
            .InvokeCommand(this, v => v.ViewModel.FocusOnStep)
            .DisposeWith(d);
    }
}
