// Stands in for Xceed.Wpf.Toolkit's Wizard and WizardPage: the pages are shown one at a time (CurrentPage) above
// Help / Back / Next / Finish / Cancel buttons; Back, Next, Finish and Cancel raise cancellable events first.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.Core;

namespace Xceed.Wpf.Toolkit.Core
{
    public delegate void CancelRoutedEventHandler(object sender, CancelRoutedEventArgs e);

    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        public CancelRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }

        public bool Cancel { get; set; }
    }
}

namespace Xceed.Wpf.Toolkit
{
    public enum WizardPageType { Exterior, Interior, Blank }

    public class WizardPage : ContentControl
    {
        public static readonly RoutedEvent EnterEvent = EventManager.RegisterRoutedEvent(nameof(Enter), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WizardPage));
        public static readonly RoutedEvent LeaveEvent = EventManager.RegisterRoutedEvent(nameof(Leave), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WizardPage));

        public event RoutedEventHandler Enter { add => AddHandler(EnterEvent, value); remove => RemoveHandler(EnterEvent, value); }
        public event RoutedEventHandler Leave { add => AddHandler(LeaveEvent, value); remove => RemoveHandler(LeaveEvent, value); }

        public string? Title { get; set; }
        public string? Description { get; set; }
        public WizardPageType PageType { get; set; } = WizardPageType.Exterior;
        public bool? CanFinish { get; set; }
    }

    [ContentProperty(nameof(Items))]
    public class Wizard : ItemsControl
    {
        public static readonly RoutedEvent NextEvent = EventManager.RegisterRoutedEvent(nameof(Next), RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(Wizard));
        public static readonly RoutedEvent PreviousEvent = EventManager.RegisterRoutedEvent(nameof(Previous), RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(Wizard));
        public static readonly RoutedEvent FinishEvent = EventManager.RegisterRoutedEvent(nameof(Finish), RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(Wizard));
        public static readonly RoutedEvent CancelEvent = EventManager.RegisterRoutedEvent(nameof(Cancel), RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(Wizard));
        public static readonly RoutedEvent HelpEvent = EventManager.RegisterRoutedEvent(nameof(Help), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Wizard));

        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(nameof(CurrentPage), typeof(WizardPage), typeof(Wizard),
            new PropertyMetadata(null, (d, e) => ((Wizard)d).OnCurrentPageChanged((WizardPage?)e.OldValue, (WizardPage?)e.NewValue)));

        public Wizard()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
            var buttons = new FrameworkElementFactory(typeof(StackPanel));
            buttons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            buttons.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            buttons.SetValue(DockPanel.DockProperty, Dock.Bottom);
            foreach (var (text, action) in new (string, Action<Wizard>)[] { ("Help", w => w.RaiseEvent(new RoutedEventArgs(HelpEvent))), ("< Back", w => w.GoBack()), ("Next >", w => w.GoNext()), ("Finish", w => w.DoFinish()), ("Cancel", w => w.DoCancel()) })
            {
                var button = new FrameworkElementFactory(typeof(Button));
                button.SetValue(ContentControl.ContentProperty, text);
                button.SetValue(MarginProperty, new Thickness(4));
                button.SetValue(MinWidthProperty, 75.0);
                button.AddHandler(Button.ClickEvent, new RoutedEventHandler((_, _) => action(this)));
                buttons.AppendChild(button);
            }

            var root = new FrameworkElementFactory(typeof(DockPanel));
            root.AppendChild(buttons);
            root.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            Template = new ControlTemplate(typeof(Wizard)) { VisualTree = root };
            Loaded += (_, _) => CurrentPage ??= Items.OfType<WizardPage>().FirstOrDefault();
        }

        public event CancelRoutedEventHandler Next { add => AddHandler(NextEvent, value); remove => RemoveHandler(NextEvent, value); }
        public event CancelRoutedEventHandler Previous { add => AddHandler(PreviousEvent, value); remove => RemoveHandler(PreviousEvent, value); }
        public event CancelRoutedEventHandler Finish { add => AddHandler(FinishEvent, value); remove => RemoveHandler(FinishEvent, value); }
        public event CancelRoutedEventHandler Cancel { add => AddHandler(CancelEvent, value); remove => RemoveHandler(CancelEvent, value); }
        public event RoutedEventHandler Help { add => AddHandler(HelpEvent, value); remove => RemoveHandler(HelpEvent, value); }

        public WizardPage? CurrentPage { get => (WizardPage?)GetValue(CurrentPageProperty); set => SetValue(CurrentPageProperty, value); }

        public bool FinishButtonClosesWindow { get; set; } = true;
        public bool CancelButtonClosesWindow { get; set; } = true;

        private void OnCurrentPageChanged(WizardPage? oldPage, WizardPage? newPage)
        {
            oldPage?.RaiseEvent(new RoutedEventArgs(WizardPage.LeaveEvent));
            foreach (var page in Items.OfType<WizardPage>())
                page.Visibility = page == newPage ? Visibility.Visible : Visibility.Collapsed;
            newPage?.RaiseEvent(new RoutedEventArgs(WizardPage.EnterEvent));
        }

        /// <summary>Raises a cancellable wizard event; true when no handler cancelled it.</summary>
        private bool Raise(RoutedEvent routedEvent)
        {
            var args = new CancelRoutedEventArgs(routedEvent);
            RaiseEvent(args);
            return !args.Cancel;
        }

        private void Move(int offset)
        {
            var pages = Items.OfType<WizardPage>().ToList();
            var index = pages.IndexOf(CurrentPage!) + offset;
            if (index >= 0 && index < pages.Count) CurrentPage = pages[index];
        }

        private void GoBack()
        {
            if (Raise(PreviousEvent)) Move(-1);
        }

        private void GoNext()
        {
            if (Raise(NextEvent)) Move(1);
        }

        private void DoFinish()
        {
            if (Raise(FinishEvent) && FinishButtonClosesWindow) CloseWindow(true);
        }

        private void DoCancel()
        {
            if (Raise(CancelEvent) && CancelButtonClosesWindow) CloseWindow(false);
        }

        private void CloseWindow(bool result)
        {
            if (Window.GetWindow(this) is not { } window) return;
            try { window.DialogResult = result; } catch (InvalidOperationException) { /* not shown as a dialog */ }
            window.Close();
        }
    }
}
