/*
 * A templated header for one table row, with a delete button and vertical dragging and no resize
 * thumbs. OnApplyTemplate wires the delete button to RowModel.Remove and attaches a
 * RepositionBehavior to the drag element on the Y axis. It seeds the behavior's Y offset from the
 * model, then binds that offset and the dragging flag to the RowModel. RowHeadersPresenter
 * positions the header through the behavior's MoveTo.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using UI.Behaviors;
using UI.Controls.TableEditor.Core;
using UI.Controls.TableEditor.Core.Models;
using Control = System.Windows.Controls.Control;

namespace UI.Controls.TableEditor
{
	/// <summary>
	/// OnApplyTemplate looks up and casts both parts by name, so the template has to provide them.
	/// </summary>
	[TemplatePart(Name = ElementForDraggingPartName, Type = typeof(FrameworkElement))]
	[TemplatePart(Name = DeleteButtonPartName, Type = typeof(System.Windows.Controls.Button))]
	internal sealed class RowHeader : Control
	{
		public static readonly DependencyProperty RowModelProperty = DependencyProperty.Register(
			nameof(RowModel),
			typeof(RowModel),
			typeof(RowHeader));

		private const string ElementForDraggingPartName = "PART_ElementForDragging";
		private const string DeleteButtonPartName = "PART_DeleteButton";

		private FrameworkElement _elementForDragging;
		private System.Windows.Controls.Button _deleteButton;

		public RowModel RowModel
		{
			get => (RowModel)GetValue(RowModelProperty);
			set => SetValue(RowModelProperty, value);
		}

		static RowHeader()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RowHeader), new FrameworkPropertyMetadata(typeof(RowHeader)));
		}

		internal RowHeader(RowModel rowModel)
		{
			RowModel = rowModel;
			// Created before any template exists so the presenter can set Y limits and call MoveTo
			// as soon as the header is a child.
			RepositionBehavior = new RepositionBehavior();
		}

		internal RepositionBehavior RepositionBehavior { get; private set; }

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_elementForDragging = (FrameworkElement)GetTemplateChild(ElementForDraggingPartName);
			_deleteButton = (System.Windows.Controls.Button)GetTemplateChild(DeleteButtonPartName);

			_deleteButton.Click += DeleteButton_Click;

			RepositionBehavior.ElementForDragging = _elementForDragging;
			RepositionBehavior.AllowDragOnYAxis = true;

			Interaction.GetBehaviors(this).Add(RepositionBehavior);

			// Starts the behavior at the row's stored offset before binding the two together.
			RepositionBehavior.YOffset = RowModel.YOffset;

			BindingHelper.Bind(RepositionBehavior, nameof(RepositionBehavior.YOffset), RowModel, RowModel.YOffsetProperty);
			BindingHelper.Bind(RepositionBehavior, nameof(RepositionBehavior.IsDragging), RowModel, RowModel.IsDraggingProperty);
		}

		private void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			// Only asks the model to remove the row. The presenter drops the header on the Removed
			// row change.
			RowModel.Remove();
		}
	}
}
