using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Marks an activity whose steps choose another step by its ID.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class IsStepIDChooser : Attribute
    {
    }
}
