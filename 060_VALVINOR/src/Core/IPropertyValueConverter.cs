using System.Collections.Generic;
using VALVINOR.Logic;

namespace VALVINOR.Core
{
    /// <summary>
    /// Derives a value for a property attribute (its visual provider or picker mode) from the step's other property values.
    /// </summary>
    public interface IPropertyValueConverter
    {
        object Convert(IEnumerable<StepPropertyValue> propertyValues);
    }
}
