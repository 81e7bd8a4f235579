// Stands in for ReactiveUI.WPF's BooleanToVisibilityTypeConverter: Bind/OneWayBind/BindTo of a bool to a
// Visibility (true shows, false collapses) and back.
using System.Windows;

namespace ReactiveUI
{
    public class BooleanToVisibilityTypeConverter : IBindingTypeConverter
    {
        public int GetAffinityForObjects(Type fromType, Type toType) =>
            (fromType == typeof(bool) && toType == typeof(Visibility)) || (fromType == typeof(Visibility) && toType == typeof(bool)) ? 10 : 0;

        public bool TryConvert(object? from, Type toType, object? conversionHint, out object? result)
        {
            result = from switch
            {
                bool visible => visible ? Visibility.Visible : Visibility.Collapsed,
                Visibility visibility => visibility == Visibility.Visible,
                _ => null,
            };
            return result is not null;
        }
    }
}
