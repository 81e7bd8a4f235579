/*
 * Chooses the visual provider type for SAP steps from a step's property values.
 */
using System;
using System.Collections.Generic;

using Activities.Desktop.Core;
using Activities.Desktop.Core.Sap;

using VALVINOR.Core;
using VALVINOR.Logic;

using CitrixVisualProvider;

namespace Activities.SAP.Core
{
    public class SapVisualProviderConverter : IPropertyValueConverter
    {
        public object? Convert(IEnumerable<StepPropertyValue> propertyValues)
        {
            // The first value that is a RuntimerKind decides. Windows gives SapGuiProvider, Citrix
            // gives CitrixVisualProvider closed over SapGuiProvider, and any other kind throws
            // ArgumentException. Without such a value, null is returned. The result is a Type, not
            // an instance.
            foreach (var pair in propertyValues)
            {
                var value = pair.Value;
                if (value is RuntimerKind kind)
                {
                    return kind switch
                    {
                        RuntimerKind.Windows => typeof(SapGuiProvider),
                        RuntimerKind.Citrix => typeof(CitrixVisualProvider<>).MakeGenericType(typeof(Desktop.Core.Sap.SapGuiProvider)),
                        _ => throw new ArgumentException($"There is no provider for {kind}."),
                    };
                }
            }
            return null;
        }
    }
}
