/*
 * Shows grouped search results with a header built from the search text and a button that reruns
 * the search. The grid handlers remember the last selected result and navigate to it on
 * double-click or from the context menu. Mouse-wheel input over the grid is passed on to the outer
 * scroll viewer.
 */
using System.Drawing;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using VALVINOR.Logic;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;

using Bitmap = System.Drawing.Bitmap;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Window = System.Windows.Window;
using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen.Search.Result;

namespace Studio.Views.ProjectScreen.Panels;

public partial class SearchResultView
{
  public SearchResultView()
  {
    InitializeComponent();
      this.WhenActivated(d =>
      {
        this.OneWayBind(ViewModel, vm => vm.Grouping, v => v.ResultListBox.ItemsSource)
            .DisposeWith(d);
        // For example, the search text abc is inserted into the localized SearchResult_TextSearch
        // format string.
        this.OneWayBind(ViewModel, vm => vm.SearchText, v => v.SearchText.Text,
              text => string.Format(UIElements.SearchResult_TextSearch, text))
            .DisposeWith(d);
        this.BindCommand(ViewModel, vm => vm.UpdateSearch, v => v.UpdateButton)
            .DisposeWith(d);
      });
  }

  /// <summary>
  /// Holds the most recent result selected in the grid. It is not cleared when the selection
  /// becomes empty, so navigation then goes to the previous result.
  /// </summary>
  public ISearchResult SelectedStep { get; set; }

  private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
  {
    // A copy of the event is raised on scrollViewer so that it scrolls by the same Delta. The
    // original event is not marked handled.
    var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
    {
      RoutedEvent = MouseWheelEvent
    };
    scrollViewer.RaiseEvent(e2);
  }

  private void OpenScriptContextMenu_Click(object sender, RoutedEventArgs e)
  {
    if (SelectedStep is not null)
    {
      SelectedStep.NavigateTo();
    }
  }

  private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
  {
    // A selection whose item is not an ISearchResult leaves SelectedStep unchanged.
    if (sender is DataGrid dataGrid &&
        dataGrid.SelectedItem is ISearchResult details)
    {
      SelectedStep = details;
    }
  }

  private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
  {
    // Nothing happens until a result has been selected at least once.
    if (SelectedStep is not null)
    {
      SelectedStep.NavigateTo();
    }
  }
}
