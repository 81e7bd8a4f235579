// Stands in for gong-wpf-dragdrop (GongSolutions.Wpf.DragDrop): DragDrop.IsDragSource/IsDropTarget/DragHandler/DropHandler,
// IDragSource, IDropTarget, IDragInfo, IDropInfo, DropTargetAdorners, RelativeInsertPosition and GetVisualAncestor.
// Drags start after the system drag distance and run through System.Windows.DragDrop.DoDragDrop.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop.Utilities;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDragInfo
    {
        object Data { get; set; }
        DataFormat DataFormat { get; set; }
        DragDropEffects Effects { get; set; }
        object SourceItem { get; }
        UIElement VisualSourceItem { get; }
    }

    public interface IDropInfo
    {
        object Data { get; }
        IDragInfo DragInfo { get; }
        Point DropPosition { get; }
        Type DropTargetAdorner { get; set; }
        DragDropEffects Effects { get; set; }
        RelativeInsertPosition InsertPosition { get; }
        object TargetItem { get; }
        UIElement VisualTarget { get; }
        UIElement VisualTargetItem { get; }
    }

    public interface IDragSource
    {
        void StartDrag(IDragInfo dragInfo);
        bool CanStartDrag(IDragInfo dragInfo);
        void Dropped(IDropInfo dropInfo);
        void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo);
        void DragCancelled();
        bool TryCatchOccurredException(Exception exception);
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    [Flags]
    public enum RelativeInsertPosition
    {
        None = 0,
        BeforeTargetItem = 1,
        AfterTargetItem = 2,
        TargetItemCenter = 4,
    }

    public class DropTargetAdorner : Adorner
    {
        public DropTargetAdorner(UIElement adornedElement) : base(adornedElement) { }
    }

    public class DropTargetHighlightAdorner : DropTargetAdorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement) : base(adornedElement) { }
    }

    public class DropTargetInsertionAdorner : DropTargetAdorner
    {
        public DropTargetInsertionAdorner(UIElement adornedElement) : base(adornedElement) { }
    }

    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);

        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }

    internal class DragInfo : IDragInfo
    {
        public object Data { get; set; }
        public DataFormat DataFormat { get; set; } = DataFormats.GetDataFormat("GongSolutions.Wpf.DragDrop");
        public DragDropEffects Effects { get; set; }
        public object SourceItem { get; init; }
        public UIElement VisualSourceItem { get; init; }
        public IDragSource Handler { get; init; }
    }

    internal class DropInfo : IDropInfo
    {
        public object Data { get; init; }
        public IDragInfo DragInfo { get; init; }
        public Point DropPosition { get; init; }
        public Type DropTargetAdorner { get; set; }
        public DragDropEffects Effects { get; set; }
        public RelativeInsertPosition InsertPosition { get; init; }
        public object TargetItem { get; init; }
        public UIElement VisualTarget { get; init; }
        public UIElement VisualTargetItem { get; init; }
    }

    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.RegisterAttached(
            "DragHandler", typeof(IDragSource), typeof(DragDrop));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);
        public static IDragSource GetDragHandler(UIElement target) => (IDragSource)target.GetValue(DragHandlerProperty);
        public static void SetDragHandler(UIElement target, IDragSource value) => target.SetValue(DragHandlerProperty, value);
        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static Point? _dragStart;
        private static DragInfo _currentDrag;

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element) return;
            element.PreviewMouseLeftButtonDown -= OnMouseDown;
            element.PreviewMouseMove -= OnMouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += OnMouseDown;
                element.PreviewMouseMove += OnMouseMove;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element) return;
            element.AllowDrop = (bool)e.NewValue;
            element.PreviewDragOver -= OnDragOver;
            element.PreviewDrop -= OnDrop;
            if ((bool)e.NewValue)
            {
                element.PreviewDragOver += OnDragOver;
                element.PreviewDrop += OnDrop;
            }
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e) => _dragStart = e.GetPosition((IInputElement)sender);

        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            if (_dragStart is not { } start || e.LeftButton != MouseButtonState.Pressed) return;
            var delta = e.GetPosition(element) - start;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance) return;
            _dragStart = null;

            var handler = GetDragHandler(element);
            if (handler is null) return;
            var item = ItemUnder(element, e.OriginalSource as DependencyObject);
            var dragInfo = new DragInfo { Handler = handler, VisualSourceItem = item, SourceItem = (item as FrameworkElement)?.DataContext };
            if (!handler.CanStartDrag(dragInfo)) return;
            handler.StartDrag(dragInfo);
            if (dragInfo.Effects == DragDropEffects.None || dragInfo.Data is null) return;

            _currentDrag = dragInfo;
            try
            {
                var data = dragInfo.Data as DataObject ?? new DataObject(dragInfo.DataFormat.Name, dragInfo.Data);
                var result = System.Windows.DragDrop.DoDragDrop(element, data, dragInfo.Effects);
                if (result == DragDropEffects.None) handler.DragCancelled();
                handler.DragDropOperationFinished(result, dragInfo);
            }
            catch (Exception ex) when (handler.TryCatchOccurredException(ex))
            {
            }
            finally
            {
                _currentDrag = null;
            }
        }

        private static DropInfo MakeDropInfo(UIElement target, DragEventArgs e)
        {
            var item = ItemUnder(target, e.OriginalSource as DependencyObject);
            var position = e.GetPosition(target);
            var insert = RelativeInsertPosition.None;
            if (item is FrameworkElement fe && fe.ActualHeight > 0)
            {
                var y = e.GetPosition(fe).Y;
                insert = y < fe.ActualHeight / 2 ? RelativeInsertPosition.BeforeTargetItem : RelativeInsertPosition.AfterTargetItem;
                if (y > fe.ActualHeight / 4 && y < fe.ActualHeight * 3 / 4) insert |= RelativeInsertPosition.TargetItemCenter;
            }

            var data = _currentDrag is { } drag && e.Data.GetDataPresent(drag.DataFormat.Name) ? drag.Data : e.Data;
            return new DropInfo
            {
                Data = data,
                DragInfo = _currentDrag,
                DropPosition = position,
                InsertPosition = insert,
                TargetItem = (item as FrameworkElement)?.DataContext,
                VisualTarget = target,
                VisualTargetItem = item,
            };
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            if (GetDropHandler(target) is not { } handler) return;
            var info = MakeDropInfo(target, e);
            handler.DragOver(info);
            e.Effects = info.Effects;
            e.Handled = true;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            if (GetDropHandler(target) is not { } handler) return;
            var info = MakeDropInfo(target, e);
            handler.DragOver(info);
            if (info.Effects != DragDropEffects.None)
            {
                handler.Drop(info);
                _currentDrag?.Handler.Dropped(info);
            }
            e.Effects = info.Effects;
            e.Handled = true;
        }

        /// <summary>The item container (ListBoxItem, TreeViewItem, ...) under the pointer, else the element itself.</summary>
        private static UIElement ItemUnder(UIElement owner, DependencyObject source) =>
            (UIElement)source?.GetVisualAncestor<TreeViewItem>() ?? (UIElement)source?.GetVisualAncestor<ListBoxItem>() ?? owner;
    }
}

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class VisualTreeExtensions
    {
        public static T GetVisualAncestor<T>(this DependencyObject d) where T : class
        {
            for (var item = d; item is not null; item = item is Visual or System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(item) : LogicalTreeHelper.GetParent(item))
            {
                if (item is T t) return t;
            }
            return null;
        }
    }
}
