/*
 * Shows the variables of an engine Context as a tree and rebuilds the tree's ItemsSource whenever
 * the Context dependency property changes. It also acts as a GongSolutions drag source, so a named
 * variable element can be dragged out as text. A double-click on a row raises the bubbling
 * OnItemDoubleClick routed event with that row's data item as its source, so a parent can react
 * without reaching into the tree. Of the drag-source callbacks, only CanStartDrag and
 * TryCatchOccurredException do anything.
 */
using VALVINOR.Engine;
using Studio.Assistive.Variables;
using Studio.Assistive.Variables.Items;
using Studio.Assistive.Variables.Items.Impl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;

namespace Studio.Project.Controls
{
    /// <summary>
    ///     VariablesControl.xaml 的交互逻辑
    /// </summary>
    public partial class VariablesControl: IDragSource
    {
        public static readonly DependencyProperty ContextProperty = DependencyProperty.Register(
            nameof(Context), typeof(Context), typeof(VariablesControl), new FrameworkPropertyMetadata(OnFocusStepChangedCallBack));
        public static readonly RoutedEvent OnItemDoubleClickEvent = EventManager.RegisterRoutedEvent(
            "OnItemDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VariablesControl));

        /// <summary>
        /// WPF calls this on each change of Context, and it rebuilds the tree. Assigning the same
        /// value back to Context raises no further change, so the callback does not loop.
        /// </summary>
        private static void OnFocusStepChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not VariablesControl control)
                return;

            control.Context = e.NewValue as Context;
            control.UpdateTree();
        }
        public Context Context
        {
            get => GetValue(ContextProperty) as Context;
            set => SetValue(ContextProperty, value);
        }

        public event RoutedEventHandler OnItemDoubleClick
        {
            add => AddHandler(OnItemDoubleClickEvent, value);
            remove => RemoveHandler(OnItemDoubleClickEvent, value);
        }

        public VariablesControl()
        {
            InitializeComponent();
        }

        #region Private

        private void UpdateTree()
        {
            // With a null Context the previous ItemsSource is left in place rather than cleared.
            if (Context is not null)
                ActualTreeView.ItemsSource = VariableTree.CreateFromContext(Context, true).Items;
        }

        private void Item_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount counts clicks within the system double-click interval, so only the second
            // click raises the event; a third click has ClickCount 3 and does not.
            if (e.ClickCount == 2)
            {
                // The sender is cast to Grid, so the handler must be attached to a Grid; that
                // Grid's DataContext becomes the event's Source.
                var newEventArgs = new RoutedEventArgs(OnItemDoubleClickEvent, (sender as Grid).DataContext);
                RaiseEvent(newEventArgs);
			}
        }
        #endregion

        #region Implement GongSolutions.Wpf.DragDrop.IDragSource

		public bool CanStartDrag(IDragInfo dragInfo)
		{
			// Only VariableElement items with a non-blank Name can be dragged; folders and unnamed
			// elements return false, so no drag starts.
			if(dragInfo.SourceItem is VariableElement element && !string.IsNullOrWhiteSpace(element.Name))
			{
				dragInfo.Effects = DragDropEffects.Copy;
				// The payload is the element's SettableValue, offered in the text data format with
				// the Copy effect.
				dragInfo.Data = element.SettableValue;
				dragInfo.DataFormat = DataFormats.GetDataFormat(DataFormats.Text);
				return true;
			}

			return false;
		}

		public void StartDrag(IDragInfo dragInfo)
		{ }

		public void DragCancelled()
		{ }

        public void Dropped(IDropInfo dropInfo)
		{ }

		public bool TryCatchOccurredException(Exception exception)
		{
			// Returning true reports every exception raised during drag and drop as handled by
			// this source.
			return true;
		}

        public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
		{ }

		#endregion

	}
}
