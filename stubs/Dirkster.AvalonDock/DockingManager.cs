// Stands in for AvalonDock.DockingManager: shows a LayoutRoot as nested grids of tab controls (one per pane), adds a
// document for each item of DocumentsSource, tracks the active content and lets the user close documents.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using AvalonDock.Layout;

namespace AvalonDock
{
    public class DocumentClosingEventArgs : CancelEventArgs
    {
        public DocumentClosingEventArgs(LayoutDocument document) => Document = document;

        public LayoutDocument Document { get; }
    }

    [ContentProperty(nameof(Layout))]
    public class DockingManager : Control
    {
        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(nameof(Layout), typeof(LayoutRoot), typeof(DockingManager),
            new PropertyMetadata(null, (d, e) => ((DockingManager)d).OnLayoutChanged((LayoutRoot?)e.OldValue, (LayoutRoot?)e.NewValue)));

        public static readonly DependencyProperty DocumentsSourceProperty = DependencyProperty.Register(nameof(DocumentsSource), typeof(IEnumerable), typeof(DockingManager),
            new PropertyMetadata(null, (d, e) => ((DockingManager)d).OnDocumentsSourceChanged((IEnumerable?)e.OldValue, (IEnumerable?)e.NewValue)));

        public static readonly DependencyProperty ActiveContentProperty = DependencyProperty.Register(nameof(ActiveContent), typeof(object), typeof(DockingManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register(nameof(Theme), typeof(Themes.Theme), typeof(DockingManager),
            new PropertyMetadata(null, (d, e) => ((DockingManager)d).OnThemeChanged((Themes.Theme?)e.OldValue, (Themes.Theme?)e.NewValue)));

        private readonly Border _host = new();
        private readonly HashSet<LayoutDocument> _sourceDocuments = new();
        private readonly Dictionary<LayoutContent, TabItem> _tabs = new();
        private ResourceDictionary? _themeResources;
        private bool _renderPending;
        private bool _rendering;

        public DockingManager()
        {
            AddVisualChild(_host);
            Layout = new LayoutRoot();
        }

        public event EventHandler<DocumentClosingEventArgs>? DocumentClosing;

        public LayoutRoot Layout { get => (LayoutRoot)GetValue(LayoutProperty); set => SetValue(LayoutProperty, value); }

        public IEnumerable? DocumentsSource { get => (IEnumerable?)GetValue(DocumentsSourceProperty); set => SetValue(DocumentsSourceProperty, value); }

        public object? ActiveContent { get => GetValue(ActiveContentProperty); set => SetValue(ActiveContentProperty, value); }

        public Themes.Theme? Theme { get => (Themes.Theme?)GetValue(ThemeProperty); set => SetValue(ThemeProperty, value); }

        public ILayoutUpdateStrategy? LayoutUpdateStrategy { get; set; }

        /// <summary>Picks the style of each pane's tab items (given the content).</summary>
        public StyleSelector? LayoutItemContainerStyleSelector { get; set; }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _host;

        protected override Size MeasureOverride(Size constraint)
        {
            _host.Measure(constraint);
            return _host.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _host.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private void OnThemeChanged(Themes.Theme? oldTheme, Themes.Theme? newTheme)
        {
            if (_themeResources is not null) Resources.MergedDictionaries.Remove(_themeResources);
            _themeResources = newTheme is null ? null : new ResourceDictionary { Source = newTheme.GetResourceUri() };
            if (_themeResources is not null) Resources.MergedDictionaries.Add(_themeResources);
        }

        private void OnLayoutChanged(LayoutRoot? oldLayout, LayoutRoot? newLayout)
        {
            if (oldLayout is not null) { oldLayout.Changed -= OnLayoutElementChanged; oldLayout.Manager = null; }
            if (newLayout is not null) { newLayout.Changed += OnLayoutElementChanged; newLayout.Manager = this; }
            _sourceDocuments.Clear();
            SyncDocuments();
            ScheduleRender();
        }

        private void OnLayoutElementChanged(object? sender, EventArgs e) => ScheduleRender();

        private void OnDocumentsSourceChanged(IEnumerable? oldSource, IEnumerable? newSource)
        {
            if (oldSource is INotifyCollectionChanged oldNotify) oldNotify.CollectionChanged -= OnDocumentsSourceCollectionChanged;
            if (newSource is INotifyCollectionChanged newNotify) newNotify.CollectionChanged += OnDocumentsSourceCollectionChanged;
            SyncDocuments();
        }

        private void OnDocumentsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => SyncDocuments();

        /// <summary>Adds a document for each new source item and removes the documents whose item left the source.</summary>
        private void SyncDocuments()
        {
            if (Layout is null) return;
            var items = DocumentsSource?.Cast<object>().ToList() ?? new List<object>();

            foreach (var document in _sourceDocuments.Where(d => !items.Contains(d.Content)).ToList())
            {
                _sourceDocuments.Remove(document);
                document.Parent?.RemoveChild(document);
            }

            foreach (var item in items.Where(i => _sourceDocuments.All(d => d.Content != i)))
            {
                var document = new LayoutDocument { Content = item };
                _sourceDocuments.Add(document);
                var pane = Layout.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();
                if (pane is null)
                {
                    pane = new LayoutDocumentPane();
                    Layout.RootPanel.Children.Add(pane);
                }

                if (LayoutUpdateStrategy?.BeforeInsertDocument(Layout, document, pane) != true)
                    pane.Children.Add(document);
                LayoutUpdateStrategy?.AfterInsertDocument(Layout, document);
            }
        }

        private void ScheduleRender()
        {
            if (_rendering || _renderPending) return;
            _renderPending = true;
            Dispatcher.BeginInvoke(() => { _renderPending = false; Render(); });
        }

        /// <summary>Rebuilds the visual tree from the layout: the bottom side's groups under the root panel.</summary>
        private void Render()
        {
            _rendering = true;
            try
            {
                // A content can have only one parent: release it from the previous tabs first.
                foreach (var tab in _tabs.Values) tab.Content = null;
                _tabs.Clear();

                var dock = new DockPanel();
                if (Layout is not null)
                {
                    foreach (var group in Layout.BottomSide.Children)
                    {
                        if (Build(group) is { } bottom)
                        {
                            DockPanel.SetDock(bottom, Dock.Bottom);
                            dock.Children.Add(bottom);
                        }
                    }

                    dock.Children.Add(Build(Layout.RootPanel) ?? new Grid());
                }

                _host.Child = dock;
            }
            finally
            {
                _rendering = false;
            }
        }

        private UIElement? Build(ILayoutElement element)
        {
            switch (element)
            {
                case LayoutPanel panel:
                    var parts = panel.Children.Select(c => (Element: c, Visual: Build(c))).Where(p => p.Visual is not null).ToList();
                    if (parts.Count == 0) return null;
                    var grid = new Grid();
                    for (var i = 0; i < parts.Count; i++)
                    {
                        var size = parts[i].Element switch
                        {
                            LayoutPositionableGroup<LayoutAnchorable> a => panel.Orientation == Orientation.Horizontal ? a.DockWidth : a.DockHeight,
                            LayoutPositionableGroup<LayoutContent> d => panel.Orientation == Orientation.Horizontal ? d.DockWidth : d.DockHeight,
                            _ => new GridLength(1, GridUnitType.Star)
                        };
                        if (panel.Orientation == Orientation.Horizontal)
                        {
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
                            Grid.SetColumn(parts[i].Visual!, i);
                        }
                        else
                        {
                            grid.RowDefinitions.Add(new RowDefinition { Height = size });
                            Grid.SetRow(parts[i].Visual!, i);
                        }

                        grid.Children.Add(parts[i].Visual!);
                    }

                    return grid;
                case ILayoutContainer container:
                    var contents = container.Children.OfType<LayoutContent>().Where(c => c is not LayoutAnchorable { IsVisible: false }).ToList();
                    if (contents.Count == 0 && element is not LayoutDocumentPane) return null;
                    var tabs = new TabControl { TabStripPlacement = element is LayoutDocumentPane ? Dock.Top : Dock.Bottom };
                    foreach (var content in contents)
                    {
                        var tab = new TabItem { Header = BuildHeader(content), Content = content.Content, Tag = content, IsSelected = content.IsSelected };
                        if (LayoutItemContainerStyleSelector?.SelectStyle(content.Content, tab) is { } style) tab.Style = style;
                        _tabs[content] = tab;
                        tabs.Items.Add(tab);
                    }

                    if (tabs.SelectedIndex < 0 && tabs.Items.Count > 0) tabs.SelectedIndex = 0;
                    tabs.SelectionChanged += (_, e) =>
                    {
                        if (!_rendering && e.OriginalSource == tabs && tabs.SelectedItem is TabItem { Tag: LayoutContent selected })
                            selected.IsActive = true;
                    };
                    return tabs;
                default:
                    return null;
            }
        }

        private object BuildHeader(LayoutContent content)
        {
            var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(LayoutContent.Title)) { Source = content, TargetNullValue = content.Content?.ToString() });
            if (content is not LayoutDocument { CanClose: true } document) return title;
            var close = new Button { Content = "×", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0), BorderThickness = new Thickness(0), Background = Brushes.Transparent };
            close.Click += (_, _) => Close(document);
            return new StackPanel { Orientation = Orientation.Horizontal, Children = { title, close } };
        }

        /// <summary>Brings a selected content's tab to the front of its pane.</summary>
        internal void ShowSelected(LayoutContent content)
        {
            if (!_tabs.TryGetValue(content, out var tab)) return;
            // Selecting is not activating: the tab's selection must not make the content active.
            _rendering = true;
            tab.IsSelected = true;
            _rendering = false;
        }

        /// <summary>Closes a document unless a DocumentClosing handler cancels it.</summary>
        private void Close(LayoutDocument document)
        {
            var args = new DocumentClosingEventArgs(document);
            DocumentClosing?.Invoke(this, args);
            if (args.Cancel) return;
            _sourceDocuments.Remove(document);
            document.Parent?.RemoveChild(document);
            if (ActiveContent == document.Content) ActiveContent = null;
        }
    }
}
