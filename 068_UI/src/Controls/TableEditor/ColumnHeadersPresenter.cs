/*
 * A panel that lays out one ColumnHeader for each column of a TableModel, side by side.
 * SetTableModel builds the headers and subscribes to the table's column events. Each event updates
 * the child list, the z-order, the drag limits or the positions, and it records the action so
 * ArrangeOverride can decide whether to animate. Measuring sums the column widths to get the total
 * width and sets each header's drag range. Arranging places the headers left to right in Index
 * order through their RepositionBehavior and skips any header that is being dragged.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.Controls.TableEditor.Core;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor
{
	internal sealed class ColumnHeadersPresenter : Panel
	{
		private TableModel _table;
		/// <summary>
		/// Holds the most recent column action from the table. ArrangeOverride reads it to decide
		/// whether repositioning is animated.
		/// </summary>
		private TableColumnAction _lastTableColumnAction;

		protected override Size MeasureOverride(Size availableSize)
		{
			Size desiredSize = new Size();
			foreach (object item in Children)
			{
				(item as UIElement)?.Measure(availableSize);
			}

			if (_table != null)
			{
				// The width comes from the model widths, not from the children's desired sizes.
				// The height is taken from the first header.
				desiredSize.Width = _table.Columns.Sum(c => c.Width);
				desiredSize.Height = Children.Count > 0 ? Children[0].DesiredSize.Height : 0D;
				// Update min height.
				if (desiredSize.Height < MinHeight)
				{
					desiredSize.Height = MinHeight;
				}
				// The check above already lifted the height to at least MinHeight, so MinHeight
				// can only grow. With MinHeight 24 and a header of 20, the desired height becomes
				// 24 and MinHeight stays 24.
				MinHeight = desiredSize.Height > MinHeight ? desiredSize.Height : MinHeight;
			}

			// Runs even without a table. In that case the desired width is 0, and every max offset
			// works out to the negative of that header's width.
			UpdateXOffsetConstraints(desiredSize);
			return desiredSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			// If this is called after columns been removed or because of Table_ColumnDragStarted event,
			// then animate items repositioning.
			bool animate = _lastTableColumnAction == TableColumnAction.Removed ||
				_lastTableColumnAction == TableColumnAction.DragStarted;
			RepositionItems(animate);
			return finalSize;
		}

		private void RepositionItems(bool isAnimated)
		{
			double offset = 0D;
			// Orders by the model Index rather than by child order, because headers added later
			// are appended at the end of Children.
			foreach (ColumnHeader ch in Children.Cast<ColumnHeader>().OrderBy(ch => ch.ColumnModel.Index))
			{
				// A dragged header is skipped so the behavior keeps it under the pointer, but its
				// width still advances the offset to reserve its slot. With widths 100, 80 and 120
				// and the second one dragging, the others land at 0 and 180.
				if (!ch.ColumnModel.IsDragging)
				{
					ch.Width = ch.ColumnModel.Width;
					// Each header is arranged at the origin. Its horizontal position comes only
					// from MoveTo on its behavior.
					ch.Arrange(new Rect(new Point(0D, 0D), new Size(
						ch.ColumnModel.Width,
						ch.DesiredSize.Height)));
					ch.RepositionBehavior.MoveTo(offset, 0D, isAnimated);
				}
				offset += ch.ColumnModel.Width;
			}
		}

		internal void SetTableModel(TableModel table)
		{
			_table = table;
			RefreshColumnHeaders();

			// Subscribes after the headers are built, so later events act on a complete child
			// list.
			_table.ColumnChanged += Table_ColumnChanged;
			_table.ColumnsOrderChanged += Table_ColumnsOrderChanged;
		}

		private void RefreshColumnHeaders()
		{
			if (_table == null)
				return;

			// Clear current headers.
			Children.Clear();
			// Create and add new headers.
			for (int i = 0; i < _table.Columns.Count; i++)
			{
				ColumnModel column = _table.Columns[i];
				AddColumnHeader(column);
			}
		}

		private void AddColumnHeader(ColumnModel column)
		{
			var columnHeader = new ColumnHeader(column);
			Children.Add(columnHeader);
		}

		private void RemoveColumnHeader(ColumnModel column)
		{
			// Finds the header by model reference. A column with no header is ignored.
			ColumnHeader columnHeader = Children.Cast<ColumnHeader>().FirstOrDefault(ch => ch.ColumnModel == column);
			if (columnHeader != null)
				Children.Remove(columnHeader);
		}

		private void BringToFrontDraggableColumn()
		{
			foreach (ColumnHeader child in Children)
			{
				if (child == null)
					continue;
				// Raises the dragged header above its siblings so it is drawn over them while it
				// moves.
				if (child.ColumnModel.IsDragging)
					SetZIndex(child, 1);
				else
					SetZIndex(child, 0);
			}
		}

		private void UpdateXOffsetConstraints(Size desiredSize)
		{
			foreach (ColumnHeader child in Children)
			{
				if (child == null)
					continue;
				// Keeps the header's right edge inside the total width: with a total of 300 and a
				// column of 80, the range is 0 to 220.
				double maxXOffsetValue = desiredSize.Width - child.ColumnModel.Width;
				child.RepositionBehavior.MinXOffset = 0D;
				child.RepositionBehavior.MaxXOffset = maxXOffsetValue;
			}
		}

		private void RemoveXOffsetConstraints()
		{
			foreach (ColumnHeader child in Children)
			{
				if (child == null)
					continue;
				child.RepositionBehavior.MinXOffset = 0D;
				// Lifts the upper limit while a width resize is in progress, because the total
				// width is changing. The next measure restores the limits, which WidthResizeEnded
				// requests.
				child.RepositionBehavior.MaxXOffset = double.PositiveInfinity;
			}
		}

		#region Event Handlers
		private void Table_ColumnChanged(object sender, TableColumnChangedEventArgs e)
		{
			// Save action, we will need it for ArrangeOverride.
			_lastTableColumnAction = e.Action;

			switch (e.Action)
			{
				case TableColumnAction.Added:
					AddColumnHeader(e.ColumnModel);
					break;
				case TableColumnAction.Removed:
					RemoveColumnHeader(e.ColumnModel);
					break;
				case TableColumnAction.WidthResizeStarted:
					RemoveXOffsetConstraints();
					break;
				case TableColumnAction.WidthResize:
					// Repositions without animation so neighbouring headers follow the resize
					// pointer immediately.
					RepositionItems(false);
					break;
				case TableColumnAction.WidthResizeEnded:
					InvalidateMeasure();
					break;
				case TableColumnAction.DragStarted:
					BringToFrontDraggableColumn();
					break;
				case TableColumnAction.DragEnded:
					// Animates the dropped header and the others into their Index-ordered slots.
					RepositionItems(true);
					break;
				case TableColumnAction.Drag:
					break;
				case TableColumnAction.TypeChanged:
					// Requests a new measure so that sizes and drag limits are recomputed.
					InvalidateMeasure();
					break;
			}
		}

		private void Table_ColumnsOrderChanged(object sender, System.EventArgs e)
		{
			RepositionItems(true);
		}
		#endregion // Event Handlers
	}
}
