/*
 * Class attribute marking a type as a loop; the flag defaults to true.
 */
using System;

namespace VALVINOR.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IsLoop : Attribute
    {
        public bool Value { get; private set; }

        public IsLoop(bool value = true)
        {
            Value = value;
        }
    }
}
