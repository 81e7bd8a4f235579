/*
 * Chooses a visual provider type, not an instance, from the step's RuntimerKind value, using the
 * same lookup and null fallback as WebPickerModeConverter.
 */
using VALVINOR.Core;
using VALVINOR.Logic;
using CitrixVisualProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using Web.Core;
using Web.Core.VisualProvider;

namespace Activities.Web
{
    public sealed class WebVisualProviderConverter : IPropertyValueConverter
    {
        public object Convert(IEnumerable<StepPropertyValue> propertyValues)
        {
            RuntimerKind mode;
            if (propertyValues.FirstOrDefault(spv => spv.PropertyName == nameof(RuntimerKind))?.Value is RuntimerKind value)
                mode = value;
            else
                return null; // Use the default value from the parameter attribute

            // Chrome yields CompositeWebProvider itself; Citrix yields CitrixVisualProvider closed
            // over CompositeWebProvider, and any other kind throws InvalidOperationException.
            return mode switch
            {
                RuntimerKind.Chrome => typeof(CompositeWebProvider),
                RuntimerKind.Citrix => typeof(CitrixVisualProvider<>).MakeGenericType(typeof(CompositeWebProvider)),
                _ => throw new InvalidOperationException($"The visual provider is not defined for '{mode}'."),
            };
        }
    }
}
