using System;
using System.Collections.ObjectModel;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Activity types a step of this activity may directly follow.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AllowedPrecedingSiblingsAttribute : Attribute
    {
        public ReadOnlyCollection<Type> Types { get; }

        public AllowedPrecedingSiblingsAttribute(params Type[] types)
        {
            Types = Array.AsReadOnly(types);
        }
    }
}
