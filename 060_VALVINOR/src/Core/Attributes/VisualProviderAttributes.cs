using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The visual provider type whose element picker fills this property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class VisualProviderAttribute : Attribute
    {
        public Type Value { get; }

        public VisualProviderAttribute(Type value) => Value = value;
    }

    /// <summary>
    /// An <see cref="IPropertyValueConverter"/> type that chooses the visual provider from the step's values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class VisualProviderConverterAttribute : Attribute
    {
        public Type Value { get; }

        public VisualProviderConverterAttribute(Type value) => Value = value;

        /// <summary>
        /// How the picker picks (only windows, stop at the first root).
        /// </summary>
        public VALVINOR.Enums.ElementSelectorOptions SelectorOptions { get; set; }
    }

    /// <summary>
    /// An <see cref="IPropertyValueConverter"/> type that chooses the picker mode from the step's values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PickerModeConverterAttribute : Attribute
    {
        public Type Value { get; }

        public PickerModeConverterAttribute(Type value) => Value = value;
    }
}
