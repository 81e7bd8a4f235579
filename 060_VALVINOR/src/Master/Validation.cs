using System.Collections.Generic;
using VALVINOR.Engine.Exceptions;
using VALVINOR.Logic;

namespace VALVINOR.Core
{
    /// <summary>
    /// An activity that checks its property values at design time (queue 054, Excel 024).
    /// </summary>
    public interface IValidatableActivity
    {
        /// <summary>
        /// Returns one entry per invalid property; nothing when all are valid.
        /// </summary>
        IEnumerable<InvalidDataInfo> Validate(IEnumerable<StepPropertyValue> values);
    }
}

namespace VALVINOR.Engine.Exceptions
{
    /// <summary>
    /// Why a property value failed an activity's validation.
    /// </summary>
    public class InvalidDataInfo
    {
        public InvalidDataInfo(string message, string propertyName)
        {
            Message = message;
            PropertyName = propertyName;
        }

        public string Message { get; }

        public string PropertyName { get; }
    }
}
