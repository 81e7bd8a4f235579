using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The property holds the ID of the step to go to, chosen from the script's steps.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsGoToTargetSelector : Attribute
    {
    }
}
