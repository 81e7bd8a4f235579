using System;
using CodeContractor;

namespace VALVINOR
{
    public static class TypeExtensions
    {
        /// <summary>
        /// The type's name as shown to the user (full name, generic arguments written out, T? for
        /// Nullable), from CodeContractor's TypeHelper.
        /// </summary>
        public static string Representation(this Type type)
        {
            return type.GetRepresentation();
        }
    }
}
