/*
 * Puts a remove button in each script-parameter grid row and sends its clicks to the remove
 * command of the enclosing parameter panel's view model. The button is shown only for real rows,
 * not for the grid's placeholder row for adding a new item.
 */
using System.Drawing;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

using VALVINOR.Logic;

using ReactiveUI;

using Studio.ViewModels.ProjectScreen.Panels;

using UI;

using Bitmap = System.Drawing.Bitmap;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Window = System.Windows.Window;

namespace Studio.Views.ProjectScreen.Panels;

public partial class ScriptParametersRemoveView
{
  public ScriptParametersRemoveView()
  {
    this.InitializeComponent();

    this.WhenActivated(
      d =>
      {
        {
          // Whenever the row's DataContext changes, null values are skipped, and the resulting
          // bool is converted into the button's Visibility, so it is hidden on the placeholder
          // row.
          this.FindVisualAncestor<DataGridRow>()
              .WhenAnyValue( x => x.DataContext )
              .WhereNotNull()
              .Select(
                 dataContext =>
                 dataContext != CollectionView.NewItemPlaceholder )
              .BindTo( this, v => v.RemoveButton.Visibility )
              .DisposeWith( d );
        }

        // Marking the click handled keeps it from reaching the row. The panel ancestor is looked
        // up once at activation, and the command receives Unit rather than the row's item.
        this.RemoveButton.Events()
                         .Click
                         .Do( args => args.Handled = true )
                         .Select( _ => Unit.Default )
                         .WhereNotNull()
                         .InvokeCommand( this.FindVisualAncestor<ScriptParametersPanelView>(), v => v.ViewModel.RemoveParameterCommand )
                         .DisposeWith( d );
      } );
  }
}
