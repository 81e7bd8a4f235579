/*
 * Class attribute listing the types accepted as parents; construction demands at least one type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VALVINOR.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class OnlyForParents : Attribute
    {
        public ReadOnlyCollection<Type> Types { get; }

        public OnlyForParents(params Type[] types)
        {
            // An empty list is rejected here, so Types, once built, always holds at least one
            // type.
            if (types.Length == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(types), types, "Array cannot be empty.");
            }

            Types = Array.AsReadOnly(types);
        }
    }
}
