using System;
using VALVINOR.Recorder;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The picker mode Studio starts for this property. Here, not in 060, because RecorderOrPickerMode is 061's.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PickerModeAttribute : Attribute
    {
        public RecorderOrPickerMode Value { get; }

        public PickerModeAttribute(RecorderOrPickerMode value) => Value = value;
    }
}
