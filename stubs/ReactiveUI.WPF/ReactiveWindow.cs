// Stands in for ReactiveUI.WPF's ReactiveWindow<TViewModel>, its activation fetcher and its registrations
// (ReactiveUI's InitializeReactiveUI loads "ReactiveUI.Wpf.Registrations, ReactiveUI.Wpf" by name).
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://reactiveui.net", "ReactiveUI")]

namespace ReactiveUI
{
    public class ReactiveWindow<TViewModel> : Window, IViewFor<TViewModel>
        where TViewModel : class
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(TViewModel), typeof(ReactiveWindow<TViewModel>), new PropertyMetadata(null));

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

    /// <summary>A FrameworkElement is active while it is loaded.</summary>
    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        public int GetAffinityForView(Type view) => typeof(FrameworkElement).IsAssignableFrom(view) ? 10 : 0;

        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            if (view is not FrameworkElement fe)
            {
                return Observable.Empty<bool>();
            }

            var loaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => fe.Loaded += h, h => fe.Loaded -= h).Select(_ => true);
            var unloaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => fe.Unloaded += h, h => fe.Unloaded -= h).Select(_ => false);
            return loaded.Merge(unloaded).StartWith(fe.IsLoaded).DistinctUntilChanged();
        }
    }
}

namespace ReactiveUI.Wpf
{
    public class Registrations : IWantsToRegisterStuff
    {
        public void Register(Action<Func<object>, Type> registerFunction)
        {
            registerFunction(() => new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            registerFunction(() => new DependencyObjectObservableForProperty(), typeof(ICreatesObservableForProperty));
            registerFunction(() => new BooleanToVisibilityTypeConverter(), typeof(IBindingTypeConverter));
            registerFunction(() => new AutoDataTemplateBindingHook(), typeof(IPropertyBindingHook));

            // Outside unit tests the main-thread scheduler is the dispatcher of the thread that starts ReactiveUI.
            if (!Splat.ModeDetector.InUnitTestRunner())
            {
                RxApp.MainThreadScheduler = new SynchronizationContextScheduler(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
            }
        }
    }
}
