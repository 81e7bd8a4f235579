/*
 * Connects a search dialog window to its view model: option check boxes, the search text and two
 * area pickers bind two-way, and the step and parameter options control whether their area pickers
 * show. Running the search command sets a true dialog result. All bindings are made inside
 * WhenActivated, so they are disposed when the view deactivates.
 */
namespace Studio.Views.ProjectScreen.Tools;

using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using ReactiveUI;
using ViewModels.ProjectScreen.Tools.AdvancedSearch;
using Application = System.Windows.Application;

public partial class AdvancedSearchView : ReactiveWindow<AdvancedSearchViewModel>
{
    public AdvancedSearchView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.Bind(ViewModel, vm => vm.IsRegex, v => v.isRegex.IsChecked)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.IgnoreCase, v => v.IgnoreCase.IsChecked)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.IsSearchInSteps, v => v.SearchInSteps.IsChecked)
                .DisposeWith(d);

            // Hidden rather than Collapsed keeps the step area's layout space when it is not
            // shown.
            this.OneWayBind(ViewModel, vm => vm.IsSearchInSteps, v => v.StepSearchArea.Visibility,
                    searchInSteps => searchInSteps ? Visibility.Visible : Visibility.Hidden)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.IsSearchInParametrs, v => v.SearchInParameters.IsChecked)
                .DisposeWith(d);
            // No converter is given, so ReactiveUI's default boolean-to-visibility conversion
            // applies here.
            this.OneWayBind(ViewModel, vm => vm.IsSearchInParametrs, v => v.ParameterSearchArea.Visibility)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.TextSearch, v => v.SearchText.Text)
                .DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.StartSearch, v => v.StartSearch)
                .DisposeWith(d);

            // Each execution of StartSearch sets DialogResult to true, which closes a window shown
            // with ShowDialog.
            this.WhenAnyObservable(v => v.ViewModel.StartSearch)
                .Select(_ => true)
                .BindTo(this, v => v.DialogResult)
                .DisposeWith(d);

            // Both pickers list the same SearchAreas but keep separate selections.
            this.OneWayBind(ViewModel, vm => vm.SearchAreas, v => v.StepSearchArea.ItemsSource)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.StepSearchArea, v => v.StepSearchArea.SelectedItem)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.SearchAreas, v => v.ParameterSearchArea.ItemsSource)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.ParameterSearchArea, v => v.ParameterSearchArea.SelectedItem)
                .DisposeWith(d);


            // Brings the window to the front and focuses the search box so typing can start at
            // once.
            this.WhenAnyValue(x => x.IsLoaded)
                .Subscribe(_ =>
                {
                    Activate();
                    SearchText.Focus();
                })
                .DisposeWith(d);
        });

    }
}
