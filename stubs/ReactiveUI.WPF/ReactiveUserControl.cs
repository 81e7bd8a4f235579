// Stands in for ReactiveUI.WPF's ReactiveUserControl<TViewModel>, RoutedViewHost and ViewModelViewHost.
using System.Reactive.Linq;
using System.Windows.Controls;
using ReactiveUI;

namespace ReactiveUI
{
    public class ReactiveUserControl<TViewModel> : UserControl, IViewFor<TViewModel>
        where TViewModel : class
    {
        public static readonly System.Windows.DependencyProperty ViewModelProperty =
            System.Windows.DependencyProperty.Register(nameof(ViewModel), typeof(TViewModel), typeof(ReactiveUserControl<TViewModel>), new System.Windows.PropertyMetadata(null));

        public TViewModel? BindingRoot => ViewModel;

        public TViewModel? ViewModel
        {
            get => (TViewModel?)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel?)value;
        }
    }

    /// <summary>Shows the view the view locator finds for a view model (DefaultContent when there is none).</summary>
    public class ViewModelViewHost : ContentControl, IViewFor
    {
        public static readonly System.Windows.DependencyProperty ViewModelProperty = System.Windows.DependencyProperty.Register(
            nameof(ViewModel), typeof(object), typeof(ViewModelViewHost), new System.Windows.PropertyMetadata(null, (d, _) => ((ViewModelViewHost)d).Resolve()));

        public static readonly System.Windows.DependencyProperty DefaultContentProperty = System.Windows.DependencyProperty.Register(
            nameof(DefaultContent), typeof(object), typeof(ViewModelViewHost), new System.Windows.PropertyMetadata(null, (d, _) => ((ViewModelViewHost)d).Resolve()));

        public static readonly System.Windows.DependencyProperty ViewContractProperty = System.Windows.DependencyProperty.Register(
            nameof(ViewContract), typeof(string), typeof(ViewModelViewHost), new System.Windows.PropertyMetadata(null, (d, _) => ((ViewModelViewHost)d).Resolve()));

        public object? ViewModel { get => GetValue(ViewModelProperty); set => SetValue(ViewModelProperty, value); }

        public object? DefaultContent { get => GetValue(DefaultContentProperty); set => SetValue(DefaultContentProperty, value); }

        public string? ViewContract { get => (string?)GetValue(ViewContractProperty); set => SetValue(ViewContractProperty, value); }

        public IViewLocator? ViewLocator { get; set; }

        private void Resolve() => Content = ResolveView(ViewModel, ViewContract, ViewLocator) ?? DefaultContent;

        internal static object? ResolveView(object? viewModel, string? contract, IViewLocator? locator)
        {
            if (viewModel is null) return null;
            var view = (locator ?? ReactiveUI.ViewLocator.Current).ResolveView(viewModel, contract);
            if (view is null) return null;
            view.ViewModel = viewModel;
            return view;
        }
    }

    /// <summary>Shows the view of the router's current view model.</summary>
    public class RoutedViewHost : ContentControl
    {
        private IDisposable? _subscription;

        public static readonly System.Windows.DependencyProperty RouterProperty = System.Windows.DependencyProperty.Register(
            nameof(Router), typeof(RoutingState), typeof(RoutedViewHost), new System.Windows.PropertyMetadata(null, (d, _) => ((RoutedViewHost)d).Subscribe()));

        public static readonly System.Windows.DependencyProperty DefaultContentProperty = System.Windows.DependencyProperty.Register(
            nameof(DefaultContent), typeof(object), typeof(RoutedViewHost));

        public static readonly System.Windows.DependencyProperty ViewContractProperty = System.Windows.DependencyProperty.Register(
            nameof(ViewContract), typeof(string), typeof(RoutedViewHost));

        public RoutingState? Router { get => (RoutingState?)GetValue(RouterProperty); set => SetValue(RouterProperty, value); }

        public object? DefaultContent { get => GetValue(DefaultContentProperty); set => SetValue(DefaultContentProperty, value); }

        public string? ViewContract { get => (string?)GetValue(ViewContractProperty); set => SetValue(ViewContractProperty, value); }

        public IViewLocator? ViewLocator { get; set; }

        private void Subscribe()
        {
            _subscription?.Dispose();
            _subscription = Router?.CurrentViewModel
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(vm => Content = vm is null ? DefaultContent : ViewModelViewHost.ResolveView(vm, ViewContract, ViewLocator) ?? throw new Exception($"Couldn't find view for '{vm}'."));
        }
    }
}
