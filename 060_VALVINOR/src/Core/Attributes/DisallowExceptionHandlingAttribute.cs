using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Steps of the activity offer no exception handling mode. Applying it with no argument
    /// sets DisallowsHandling to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowExceptionHandlingAttribute : Attribute
    {
        public bool DisallowsHandling { get; private set; }

        public DisallowExceptionHandlingAttribute(bool disallowsHandling = true)
        {
            DisallowsHandling = disallowsHandling;
        }
    }
}
