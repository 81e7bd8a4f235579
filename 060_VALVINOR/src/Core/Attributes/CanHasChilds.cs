/*
 * Class attribute that says whether a type may hold children and can list the allowed child types;
 * Types stays null when no types are given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VALVINOR.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CanHasChilds : Attribute
    {
        public bool Value { get; }

        public ReadOnlyCollection<Type> Types { get; }

        public CanHasChilds(bool value = true)
        {
            Value = value;
            Types = null;
        }

        public CanHasChilds(params Type[] types)
        {
            Value = true;
            // An empty params array gives null Types, the same result as the bool constructor.
            Types = types.Length > 0 ? Array.AsReadOnly(types) : null;
        }
    }
}
