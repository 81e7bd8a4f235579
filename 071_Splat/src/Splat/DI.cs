/*
 * Declares two empty internal marker attributes, one allowed only on properties, one only on
 * constructors.
 */
using System;

namespace Splat
{
    [AttributeUsage(AttributeTargets.Property)]
    internal class DependencyInjectionPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Constructor)]
    internal class DependencyInjectionConstructorAttribute : Attribute
    {
    }
}
