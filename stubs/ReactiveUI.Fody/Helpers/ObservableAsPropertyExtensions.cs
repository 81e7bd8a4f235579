// Stands for ReactiveUI.Fody.Helpers.ObservableAsPropertyExtensions of the ReactiveUI.Fody package (not served).
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers;

public static class ObservableAsPropertyExtensions
{
    /// <summary>
    /// Builds the helper with ReactiveUI's ToProperty and stores it in the "$Name" field the weaver added
    /// for the [ObservableAsProperty] property, whose getter reads it.
    /// </summary>
    public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
        this IObservable<TRet> item,
        TObj source,
        Expression<Func<TObj, TRet>> property,
        TRet initialValue = default!,
        bool deferSubscription = false,
        IScheduler? scheduler = null)
        where TObj : ReactiveObject
    {
        var result = item.ToProperty(source, property, initialValue, deferSubscription, scheduler);
        var propertyInfo = (property.Body as MemberExpression)?.Member as PropertyInfo
                           ?? throw new ArgumentException("The expression must name a property.", nameof(property));
        var field = propertyInfo.DeclaringType!.GetField("$" + propertyInfo.Name, BindingFlags.Instance | BindingFlags.NonPublic)
                    ?? throw new ArgumentException($"{propertyInfo.DeclaringType.Name}.{propertyInfo.Name} is not woven as [ObservableAsProperty].", nameof(property));
        field.SetValue(source, result);
        return result;
    }
}
