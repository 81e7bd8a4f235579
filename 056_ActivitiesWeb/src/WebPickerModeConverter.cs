/*
 * Chooses a picker mode from the step's RuntimerKind value: Chrome maps to WebPicker, Citrix to
 * OtherWebPicker, and any other kind throws InvalidOperationException.
 */
using VALVINOR.Core;
using VALVINOR.Logic;
using VALVINOR.Recorder;
using System;
using System.Collections.Generic;
using System.Linq;
using Web.Core;

namespace Activities.Web
{
    public sealed class WebPickerModeConverter : IPropertyValueConverter
    {
        public object Convert(IEnumerable<StepPropertyValue> propertyValues)
        {
            RuntimerKind mode;
            // Takes the first entry named RuntimerKind; if there is none, or its Value is not a
            // RuntimerKind, null is returned.
            if (propertyValues.FirstOrDefault(spv => spv.PropertyName == nameof(RuntimerKind))?.Value is RuntimerKind value)
                mode = value;
            else
                return null; // Use the default value from the parameter attribute

            return mode switch
            {
                RuntimerKind.Chrome => RecorderOrPickerMode.WebPicker,
                RuntimerKind.Citrix => RecorderOrPickerMode.OtherWebPicker,
                _ => throw new InvalidOperationException($"The picker mode is not defined for '{mode}'."),
            };
        }
    }
}
