using System;
using System.Collections.ObjectModel;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Activity types that may directly follow a step of this activity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AllowedSubsequentSiblingsAttribute : Attribute
    {
        public ReadOnlyCollection<Type> Types { get; }

        public AllowedSubsequentSiblingsAttribute(params Type[] types)
        {
            Types = Array.AsReadOnly(types);
        }
    }
}
