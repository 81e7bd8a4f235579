/*
 * Reports whether a string can be converted to a given type, using component-model type converters
 * cached per type in a static dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Runner.Extensions
{
    public static class ConvertExtensions
    {
        /// <summary>
        /// Filled on first use for each type; entries are never removed.
        /// </summary>
        private static readonly Dictionary<Type, TypeConverter> _converters = new Dictionary<Type, TypeConverter>();

        public static bool IsConvertable(Type type, string value)
        {
            TypeConverter converter;
            if (_converters.ContainsKey(type))
                converter = _converters[type];
            else
            {
                converter = TypeDescriptor.GetConverter(type);
                if(converter != null)
                    _converters.Add(type, converter);
            }

            if (converter == null) return false;

            // Only tests the string; no converted value is kept.
            return converter.IsValid(value);
        }
    }
}
