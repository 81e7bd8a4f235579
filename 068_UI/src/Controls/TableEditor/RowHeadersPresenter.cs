/*
 * A panel that stacks one RowHeader for each non-empty row, top to bottom in Index order, and
 * mirrors the column presenter with vertical offsets. The table's empty row gets no header, but
 * its height is still counted in the total height and taken off every header's drag limit.
 * SetTableModel builds the headers and subscribes to row events that add, remove, raise or
 * reposition them. Arranging animates unless the child count has grown since the previous arrange,
 * so newly added headers jump straight into place.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.Controls.TableEditor.Core;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor
{
	internal sealed class RowHeadersPresenter : Panel
	{
		private TableModel _table;
		/// <summary>
		/// The child count seen at the previous arrange. Going from 3 to 4 children after an add
		/// gives no animation, while going from 4 to 3 after a remove, or an unchanged count, gives
		/// animation.
		/// </summary>
		private int _arrangeChildCount;

		protected override Size MeasureOverride(Size availableSize)
		{
			Size desiredSize = new Size();
			foreach (object item in Children)
			{
				(item as UIElement)?.Measure(availableSize);
			}

			if (_table != null)
			{
				desiredSize.Width = Children.Count > 0 ? Children[0].DesiredSize.Width : 0D;
				// Sums the heights of all rows, including the empty one, which has no header.
				desiredSize.Height = _table.Rows.Sum(r => r.Height);
			}

			UpdateYOffsetConstraints(desiredSize);
			return desiredSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			RepositionItems(Children.Count <= _arrangeChildCount);
			_arrangeChildCount = Children.Count;
			return finalSize;
		}

		private void RepositionItems(bool isAnimated)
		{
			double offset = 0;
			// Orders by model Index. A dragged row is skipped but still advances the offset, which
			// keeps its slot free.
			foreach (RowHeader rh in Children.Cast<RowHeader>().OrderBy(rh => rh.RowModel.Index))
			{
				if (!rh.RowModel.IsDragging)
				{
					rh.Height = rh.RowModel.Height;
					rh.Arrange(new Rect(new Point(0D, 0D), new Size(
						rh.DesiredSize.Width, 
						rh.RowModel.Height)));
					rh.RepositionBehavior.MoveTo(0D, offset, isAnimated);
				}
				offset += rh.RowModel.Height;
			}
		}

		internal void SetTableModel(TableModel table)
		{
			_table = table;
			RefreshRowHeaders();

			_table.RowChanged += Table_RowChanged;
			_table.RowsOrderChanged += Table_RowsOrderChanged;
		}

		private void RefreshRowHeaders()
		{
			if (_table == null)
				return;

			// Clear current headers.
			Children.Clear();
			// Create and add new headers.
			for (int i = 0; i < _table.Rows.Count; i++)
			{
				RowModel row = _table.Rows[i];
				// The empty row gets no header, which matches the skip in RemoveRowHeader.
				if (!row.IsEmpty)
					AddRowHeader(row);
			}
		}

		private void AddRowHeader(RowModel row)
		{
			var rowHeader = new RowHeader(row);
			Children.Add(rowHeader);
		}

		private void RemoveRowHeader(RowModel row)
		{
			if (row.IsEmpty) // Dont remove rowHeader for empty row, it does not exist.
				return;

			RowHeader rowHeader = Children.Cast<RowHeader>().FirstOrDefault(rh => rh.RowModel == row);
			if (rowHeader != null)
				Children.Remove(rowHeader);
		}

		private void BringToFrontDraggableRow()
		{
			foreach (RowHeader child in Children)
			{
				if (child == null)
					continue;
				if (child.RowModel.IsDragging)
					SetZIndex(child, 1);
				else
					SetZIndex(child, 0);
			}
		}

		private void UpdateYOffsetConstraints(Size desiredSize)
		{
			// Dont include last empty row in last row offset calucations.
			RowModel lastEmptyTableRow = _table?.Rows.FirstOrDefault(r => r.IsEmpty);

			foreach (RowHeader child in Children)
			{
				if (child == null)
					continue;

				// With rows 60 and 40 plus an empty row of 30, the total is 130, so the 40-high
				// row can move from 0 to 60. That is the top of the last slot above the empty row.
				double maxYOffsetValue = desiredSize.Height - child.RowModel.Height;
				if (lastEmptyTableRow != null)
					maxYOffsetValue -= lastEmptyTableRow.Height;

				child.RepositionBehavior.MinYOffset = 0D;
				child.RepositionBehavior.MaxYOffset = maxYOffsetValue;
			}
		}

		private void RemoveYOffsetConstraints()
		{
			foreach (RowHeader child in Children)
			{
				if (child == null)
					continue;
				child.RepositionBehavior.MinYOffset = 0D;
				child.RepositionBehavior.MaxYOffset = double.PositiveInfinity;
			}
		}

		#region Event Handlers
		private void Table_RowChanged(object sender, TableRowChangedEventArgs e)
		{
			switch (e.Action)
			{
				case TableRowAction.Added:
					// If previous row is not null, then new row header is added (row is not empty).
					// If previous row is null, it means that new row is last empty row, and its row header
					// is already exist, we just moved it down.
					if (e.RowModel.PreviousRow != null)
						AddRowHeader(e.RowModel.PreviousRow);
					break;
				case TableRowAction.Removed:
					// Does nothing for the empty row, since it never had a header.
					RemoveRowHeader(e.RowModel);
					break;
				case TableRowAction.DragStarted:
					BringToFrontDraggableRow();
					break;
				case TableRowAction.DragEnded:
					// Animates the dropped header and the others back into their Index-ordered
					// slots.
					RepositionItems(true);
					break;
				case TableRowAction.Drag:
					break;
			}
		}

		private void Table_RowsOrderChanged(object sender, System.EventArgs e)
		{
			// After a reorder, each non-dragged header animates to the slot that matches its new
			// Index.
			RepositionItems(true);
		}
		#endregion // Event Handlers
	}
}
