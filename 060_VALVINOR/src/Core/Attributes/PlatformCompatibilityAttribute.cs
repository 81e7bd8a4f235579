using System;
using System.Collections.Generic;
using VALVINOR.Enums;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The platforms the activity runs on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PlatformCompatibilityAttribute : Attribute
    {
        public List<PlatformCompatibilityTypes> SupportedPlatforms { get; }

        public PlatformCompatibilityAttribute(params PlatformCompatibilityTypes[] supportedPlatforms)
        {
            SupportedPlatforms = new List<PlatformCompatibilityTypes>(supportedPlatforms);
        }
    }
}
