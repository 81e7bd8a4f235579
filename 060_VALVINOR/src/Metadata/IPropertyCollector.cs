/*
 * Collects the properties of an object; the generic form adds an overload typed to T alongside the
 * one that takes object.
 */
using System.Collections.Generic;

namespace VALVINOR.Metadata
{
    public interface IPropertyCollector
    {
        IReadOnlyCollection<IObjectProperty> GetProperties(object obj);
    }

    public interface IPropertyCollector<T> : IPropertyCollector
    {
        IReadOnlyCollection<IObjectProperty> GetProperties(T obj);
    }
}
