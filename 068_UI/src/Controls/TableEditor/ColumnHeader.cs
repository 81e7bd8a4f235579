/*
 * A templated header control for one table column, offering width resizing from either edge,
 * deletion and horizontal dragging. When the template is applied, two edge thumbs are wired to
 * resize handlers and a delete button to ColumnModel.Remove. A RepositionBehavior attached to the
 * drag element moves the header on the X axis, and its offset and dragging flag are bound to the
 * ColumnModel. The left thumb resizes the previous column and the right thumb resizes this one.
 * ColumnHeadersPresenter positions the header through the same behavior's MoveTo.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UI.Behaviors;
using UI.Controls.TableEditor.Core;
using UI.Controls.TableEditor.Core.Models;
using Control = System.Windows.Controls.Control;

namespace UI.Controls.TableEditor
{
	/// <summary>
	/// OnApplyTemplate looks up and casts each of these four parts by name, so the control template
	/// has to supply them with matching names and types.
	/// </summary>
	[TemplatePart(Name = LeftResizeThumbPartName, Type = typeof(Thumb))]
	[TemplatePart(Name = RightResizeThumbPartName, Type = typeof(Thumb))]
	[TemplatePart(Name = ElementForDraggingPartName, Type = typeof(FrameworkElement))]
	[TemplatePart(Name = DeleteButtonPartName, Type = typeof(System.Windows.Controls.Button))]
	internal sealed class ColumnHeader : Control
	{
		/// <summary>
		/// Holds the column whose width, offset, resizing and dragging state this header reflects
		/// and changes.
		/// </summary>
		public static readonly DependencyProperty ColumnModelProperty = DependencyProperty.Register(
			nameof(ColumnModel),
			typeof(ColumnModel),
			typeof(ColumnHeader));

		private const string LeftResizeThumbPartName = "PART_LeftResizeThumb";
		private const string RightResizeThumbPartName = "PART_RightResizeThumb";
		private const string ElementForDraggingPartName = "PART_ElementForDragging";
		private const string DeleteButtonPartName = "PART_DeleteButton";

		private Thumb _leftResizeThumb;
		private Thumb _rightResizeThumb;
		private FrameworkElement _elementForDragging;
		private System.Windows.Controls.Button _deleteButton;

		public ColumnModel ColumnModel
		{
			get => (ColumnModel)GetValue(ColumnModelProperty);
			set => SetValue(ColumnModelProperty, value);
		}

		static ColumnHeader()
		{
			// Points the default style key at this type, so the theme style for ColumnHeader
			// supplies the template that contains the PART_ elements.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ColumnHeader), new FrameworkPropertyMetadata(typeof(ColumnHeader)));
		}

		internal ColumnHeader(ColumnModel columnModel)
		{
			ColumnModel = columnModel;
			// Created in the constructor rather than in OnApplyTemplate, so the presenter can set
			// offset limits on it and call MoveTo as soon as the header is one of its children.
			RepositionBehavior = new RepositionBehavior();
		}

		internal RepositionBehavior RepositionBehavior { get; private set; }

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_leftResizeThumb = (Thumb)GetTemplateChild(LeftResizeThumbPartName);
			_rightResizeThumb = (Thumb)GetTemplateChild(RightResizeThumbPartName);
			_elementForDragging = (FrameworkElement)GetTemplateChild(ElementForDraggingPartName);
			_deleteButton = (System.Windows.Controls.Button)GetTemplateChild(DeleteButtonPartName);

			_leftResizeThumb.DragStarted += LeftResizeThumb_DragStarted;
			_rightResizeThumb.DragStarted += RightResizeThumb_DragStarted;
			_leftResizeThumb.DragDelta += LeftResizeThumb_DragDelta;
			_rightResizeThumb.DragDelta += RightResizeThumb_DragDelta;
			_leftResizeThumb.DragCompleted += LeftResizeThumb_DragCompleted;
			_rightResizeThumb.DragCompleted += RightResizeThumb_DragCompleted;
			_deleteButton.Click += DeleteButton_Click;

			// Restricts dragging to the designated template element and to horizontal movement
			// only.
			RepositionBehavior.ElementForDragging = _elementForDragging;
			RepositionBehavior.AllowDragOnXAxis = true;

			Interaction.GetBehaviors(this).Add(RepositionBehavior);

			// Seeds the behavior with the column's stored offset before the bindings below tie the
			// two together.
			RepositionBehavior.XOffset = ColumnModel.XOffset;

			// Binding both the X offset and the dragging flag lets the model track where the
			// header is being dragged and whether a drag is in progress.
			BindingHelper.Bind(RepositionBehavior, nameof(RepositionBehavior.XOffset), ColumnModel, ColumnModel.XOffsetProperty);
			BindingHelper.Bind(RepositionBehavior, nameof(RepositionBehavior.IsDragging), ColumnModel, ColumnModel.IsDraggingProperty);
		}

		/// <summary>
		/// The left thumb sits on the boundary with the previous column, so it marks that column as
		/// resizing. For the first column there is no previous column, and the left thumb does
		/// nothing.
		/// </summary>
		private void LeftResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			if (ColumnModel.PreviousColumn != null)
				ColumnModel.PreviousColumn.IsResizing = true;
		}
		private void RightResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			ColumnModel.IsResizing = true;
		}

		private void LeftResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			ColumnModel previousColumn = ColumnModel.PreviousColumn;
			if (previousColumn == null)
				return;

			// For example, a previous width of 120 with a change of -30 gives 90, which is
			// applied. A change of -130 gives -10, which is ignored, so the width stays 120 for
			// that event and a width never reaches zero or below.
			double newWidth = previousColumn.Width + e.HorizontalChange;
			if (newWidth > 0D)
				previousColumn.Width = newWidth;
		}
		private void RightResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			// Same rule as the left thumb, applied to this column: a width of 80 with a change of
			// +15 becomes 95, while a result of zero or less is dropped.
			double newWidth = ColumnModel.Width + e.HorizontalChange;
			if (newWidth > 0D)
				ColumnModel.Width = newWidth;
		}

		private void LeftResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			if (ColumnModel.PreviousColumn != null)
				ColumnModel.PreviousColumn.IsResizing = false;
		}
		private void RightResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			ColumnModel.IsResizing = false;
		}

		private void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			// Only asks the model to remove the column. The presenter takes the header out when it
			// receives a Removed column change.
			ColumnModel.Remove();
		}
	}
}
