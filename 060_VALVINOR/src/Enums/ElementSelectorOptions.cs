/*
 * Bit flags for element selection that can be combined; None is zero and the other bits are ORed
 * together.
 */
using System;

namespace VALVINOR.Enums
{
    [Flags]
    public enum ElementSelectorOptions
    {
        None = 0,

        RootElementOnly = 0x0001,

        AppendWindowToXPath = 0x0002,
        StopAfterFirstRootFound = 0x0004
    }
}
