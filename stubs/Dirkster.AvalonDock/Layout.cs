// Stands in for AvalonDock's layout model (AvalonDock.Layout): a tree of panels, panes and contents that the
// DockingManager shows and XmlLayoutSerializer saves.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://github.com/Dirkster99/AvalonDock", "AvalonDock")]
[assembly: XmlnsDefinition("https://github.com/Dirkster99/AvalonDock", "AvalonDock.Layout")]
[assembly: XmlnsDefinition("https://github.com/Dirkster99/AvalonDock", "AvalonDock.Themes")]

namespace AvalonDock.Layout
{
    public interface ILayoutElement
    {
        ILayoutContainer? Parent { get; }
        LayoutRoot? Root { get; }
    }

    public interface ILayoutContainer : ILayoutElement
    {
        IEnumerable<ILayoutElement> Children { get; }
        int ChildrenCount { get; }
        void RemoveChild(ILayoutElement element);
    }

    public interface ILayoutUpdateStrategy
    {
        bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer);
        void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown);
        bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument anchorableToShow, ILayoutContainer destinationContainer);
        void AfterInsertDocument(LayoutRoot layout, LayoutDocument anchorableShown);
    }

    public abstract class LayoutElement : DependencyObject, ILayoutElement
    {
        public ILayoutContainer? Parent { get; internal set; }

        public LayoutRoot? Root => this as LayoutRoot ?? Parent?.Root;

        /// <summary>Raised when the element or anything below it changes, so the dock manager redraws.</summary>
        internal event EventHandler? Changed;

        internal void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
            (Parent as LayoutElement)?.RaiseChanged();
        }

        protected static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((LayoutElement)d).RaiseChanged();
    }

    /// <summary>An element holding an ordered list of children of type T.</summary>
    [ContentProperty(nameof(Children))]
    public abstract class LayoutGroup<T> : LayoutElement, ILayoutContainer where T : ILayoutElement
    {
        protected LayoutGroup()
        {
            Children.CollectionChanged += (_, e) =>
            {
                foreach (var item in e.NewItems?.OfType<LayoutElement>() ?? [])
                    item.Parent = this;
                foreach (var item in e.OldItems?.OfType<LayoutElement>() ?? [])
                    if (item.Parent == this) item.Parent = null;
                RaiseChanged();
            };
        }

        public ObservableCollection<T> Children { get; } = new();

        IEnumerable<ILayoutElement> ILayoutContainer.Children => Children.Cast<ILayoutElement>();

        public int ChildrenCount => Children.Count;

        public void RemoveChild(ILayoutElement element) => Children.Remove((T)element);
    }

    public class LayoutPanel : LayoutGroup<ILayoutElement>
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
    }

    public abstract class LayoutPositionableGroup<T> : LayoutGroup<T> where T : ILayoutElement
    {
        public GridLength DockWidth { get; set; } = new(1, GridUnitType.Star);
        public GridLength DockHeight { get; set; } = new(1, GridUnitType.Star);
        public double DockMinWidth { get; set; } = 25;
        public double DockMinHeight { get; set; } = 25;
    }

    public class LayoutAnchorablePane : LayoutPositionableGroup<LayoutAnchorable>
    {
    }

    public class LayoutDocumentPane : LayoutPositionableGroup<LayoutContent>
    {
    }

    public class LayoutAnchorGroup : LayoutGroup<LayoutAnchorable>
    {
    }

    /// <summary>An edge of the root whose groups hold auto-hidden anchorables.</summary>
    public class LayoutAnchorSide : LayoutGroup<LayoutAnchorGroup>
    {
    }

    [ContentProperty(nameof(RootPanel))]
    public class LayoutRoot : LayoutElement, ILayoutContainer
    {
        private LayoutPanel _rootPanel = new();

        /// <summary>The dock manager showing this layout.</summary>
        internal DockingManager? Manager { get; set; }

        public LayoutRoot()
        {
            foreach (var child in Sides) child.Parent = this;
            _rootPanel.Parent = this;
        }

        public LayoutPanel RootPanel
        {
            get => _rootPanel;
            set => _rootPanel = Adopt(value);
        }

        private LayoutAnchorSide _leftSide = new(), _rightSide = new(), _topSide = new(), _bottomSide = new();

        public LayoutAnchorSide LeftSide { get => _leftSide; set => _leftSide = Adopt(value); }
        public LayoutAnchorSide RightSide { get => _rightSide; set => _rightSide = Adopt(value); }
        public LayoutAnchorSide TopSide { get => _topSide; set => _topSide = Adopt(value); }
        public LayoutAnchorSide BottomSide { get => _bottomSide; set => _bottomSide = Adopt(value); }

        private T Adopt<T>(T element) where T : LayoutElement
        {
            element.Parent = this;
            RaiseChanged();
            return element;
        }

        private IEnumerable<LayoutElement> Sides => [LeftSide, RightSide, TopSide, BottomSide];

        public IEnumerable<ILayoutElement> Children => Sides.Prepend(RootPanel).Cast<ILayoutElement>();

        public int ChildrenCount => 5;

        public void RemoveChild(ILayoutElement element) => throw new InvalidOperationException("The root's panel and sides cannot be removed.");
    }

    /// <summary>A document or an anchorable: a titled content the dock shows in a tab.</summary>
    [ContentProperty(nameof(Content))]
    public abstract class LayoutContent : LayoutElement
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(LayoutContent), new PropertyMetadata(null));
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(nameof(Content), typeof(object), typeof(LayoutContent), new PropertyMetadata(null, OnChanged));
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(LayoutContent), new PropertyMetadata(false, OnSelectedChanged));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(LayoutContent), new PropertyMetadata(false, OnActiveChanged));

        public string? Title { get => (string?)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public object? Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }
        public string? ContentId { get; set; }
        public bool CanClose { get; set; } = true;

        /// <summary>Selecting a content deselects the other contents of its pane.</summary>
        private static void OnSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var content = (LayoutContent)d;
            if (e.NewValue is true && content.Parent is not null)
                foreach (var sibling in content.Parent.Children.OfType<LayoutContent>().Where(c => c != content))
                    sibling.IsSelected = false;
            if (e.NewValue is true) content.Root?.Manager?.ShowSelected(content);
        }

        /// <summary>An activated content becomes the dock manager's active content (and is selected in its pane).</summary>
        private static void OnActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var content = (LayoutContent)d;
            if (e.NewValue is true)
            {
                foreach (var other in content.Root?.Descendents().OfType<LayoutContent>().Where(c => c != content && c.IsActive).ToList() ?? [])
                    other.IsActive = false;
                content.IsSelected = true;
                content.Root?.Manager?.SetCurrentValue(DockingManager.ActiveContentProperty, content.Content);
            }
        }
    }

    public class LayoutDocument : LayoutContent
    {
    }

    public class LayoutAnchorable : LayoutContent
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(LayoutAnchorable), new PropertyMetadata(true, OnChanged));

        public LayoutAnchorable() => CanClose = false;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public double AutoHideMinWidth { get; set; } = 100;
        public double AutoHideMinHeight { get; set; } = 100;
    }

    public static class ExtensionMethods
    {
        /// <summary>Every element below this one, depth first, each before its own children.</summary>
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element)
        {
            if (element is not ILayoutContainer container) yield break;
            foreach (var child in container.Children)
            {
                yield return child;
                foreach (var grandChild in child.Descendents())
                    yield return grandChild;
            }
        }
    }
}
