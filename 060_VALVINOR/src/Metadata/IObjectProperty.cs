/*
 * Contract for a named, typed property whose value can be read and written.
 */
using System;

namespace VALVINOR.Metadata
{
    public interface IObjectProperty
    {
        string Name { get; }

        Type Type { get; }

        object Value { get; set; }
    }
}
