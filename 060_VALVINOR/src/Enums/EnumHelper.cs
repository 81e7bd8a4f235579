using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace VALVINOR.Enums
{
    /// <summary>
    /// Converts enum members to and from the text shown to the user: the member's Display name
    /// (localized when the attribute names a ResourceType), else the member's own name.
    /// </summary>
    public static class EnumHelper
    {
        public static string GetDisplayValue(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();
        }

        public static string GetDisplayValue<T>(T value) where T : struct, Enum
        {
            return GetDisplayValue((Enum)value);
        }

        public static string[] GetDisplayValues(this Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>().Select(GetDisplayValue).ToArray();
        }

        /// <summary>
        /// The member whose display text is the given one; null when none is.
        /// </summary>
        public static object ConvertFromDisplayValue(string displayValue, Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>().FirstOrDefault(value => GetDisplayValue(value) == displayValue);
        }

        public static T ConvertFromDisplayValue<T>(this string displayValue) where T : struct, Enum
        {
            return (T)(ConvertFromDisplayValue(displayValue, typeof(T)) ?? default(T));
        }

        /// <summary>
        /// Stores the value when the enum defines it, else the default.
        /// </summary>
        public static void SetValueOrDefault<T>(ref T field, T value, T defaultValue) where T : struct, Enum
        {
            field = Enum.IsDefined(value) ? value : defaultValue;
        }
    }

    public static class EnumHelper<T> where T : struct, Enum
    {
        public static string GetDisplayValue(T value)
        {
            return EnumHelper.GetDisplayValue(value);
        }
    }
}
