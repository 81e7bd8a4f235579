/*
 * Class attribute carrying a manager flag that defaults to true when no argument is given.
 */
using System;

namespace VALVINOR.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IsManager : Attribute
    {
        public bool Value { get; private set; }

        public IsManager(bool value = true)
        {
            Value = value;
        }
    }
}
