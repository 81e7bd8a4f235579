using System;
using System.Runtime.CompilerServices;

namespace VALVINOR
{
    /// <summary>
    /// An activity property holds a value the activity cannot work with.
    /// </summary>
    public class PropertyException : Exception
    {
        public string PropertyName { get; }

        public PropertyException(string propertyName, string message) : base(message)
        {
            PropertyName = propertyName;
        }

        /// <summary>
        /// Throws when the property's value is null, naming the property.
        /// </summary>
        public static void ThrowIfNull(object value, [CallerArgumentExpression(nameof(value))] string propertyName = null)
        {
            if (value == null)
            {
                throw new PropertyException(propertyName, new ArgumentNullException(propertyName).Message);
            }
        }
    }
}
