/*
 * Adds ReactiveUI helpers: a two-way Bind whose view-to-view-model updates are delayed, a BindTo
 * written from the target's side, and an interaction handler that shows a file-creation dialog and
 * reports whether it was confirmed.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using ReactiveUI;
using Studio.ViewModels;
using UI;

namespace ReactiveUI
{
    internal static class RxBindingExtensions
    {
        /// <summary>
        /// Builds the signal that tells ReactiveUI's Bind when to push the view value back to the
        /// view model. Skip(1) drops the value WhenAnyValue emits at once on subscribe. Throttle
        /// waits for a quiet period on the given scheduler, or on the task pool if none is given.
        /// ObserveOn returns to the UI thread, and DistinctUntilChanged drops repeated values. With
        /// a 300 ms delay, three edits 100 ms apart give one update 300 ms after the last edit.
        /// </summary>
        internal static IReactiveBinding<TView, (object value, bool phase)> Bind<TViewModel, TView, TVMProp, TVProp>(
            this TView view,
            TViewModel viewModel,
            System.Linq.Expressions.Expression<Func<TViewModel, TVMProp>> vmProperty,
            System.Linq.Expressions.Expression<Func<TView, TVProp>> viewProperty,
            TimeSpan delay,
            IScheduler scheduler = null)
            where TViewModel : class
            where TView : class, IViewFor
        {
            return view.Bind(viewModel, vmProperty, viewProperty,
                WhenAnyMixin
                    .WhenAnyValue(view, viewProperty)
                    .Skip(1)
                    .Throttle(delay, scheduler ?? RxApp.TaskpoolScheduler)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .DistinctUntilChanged());
        }



        /// <summary>
        /// Binds an observable to a property of the target, written from the target's side
        /// (target.BindTo(source, t => t.Property)).
        /// </summary>
        internal static IDisposable BindTo<TTarget, TValue, TTValue>(
            this TTarget target,
            IObservable<TValue> source,
            System.Linq.Expressions.Expression<Func<TTarget, TTValue>> property)
            where TTarget : class
            => source.BindTo(target, property);

        internal static IDisposable BindFileCreationInteraction<TViewModel, TView>(
            this TView view, TViewModel viewModel)
            where TViewModel : class, IFileCreationHostInteractible
            where TView : DependencyObject, IViewFor
        {
            return view.BindInteraction(viewModel, f => f.ShowFileCreationDialogInteraction, context =>
                Observable.Start(() =>
                {
                    var viewModel = context.Input;
                    // The view resolved for the input view model is cast to Window, so the
                    // resolved view must be a Window or the cast throws.
                    var resolved = ViewLocator.Current.ResolveView(viewModel);

                    var window = (Window)resolved;

                    resolved.ViewModel = viewModel;

                    // The owner is the view itself when it is a window; otherwise it is the window
                    // that contains the view.
                    var owner = (view as Window) ?? view.GetWindow();
                    window.Owner = owner;
                        // Blur is requested only when the owner is the studio's MainWindow;
                        // otherwise this is null. It is disposed when the handler returns, after
                        // the dialog has closed.
                        using var blur = (window.Owner as Studio.Views.MainWindow)?.BlurContent();
                        // ShowDialog blocks until the dialog closes, which is why the whole
                        // handler runs on the main-thread scheduler.
                        var confirmed = window.ShowDialog();

                        // ShowDialog returns bool?, so only an explicit true counts as confirmed;
                        // false and null both give false.
                        context.SetOutput(confirmed is true);

                    return Observable.Return(Unit.Default);
                }, RxApp.MainThreadScheduler));
        }
    }
}
