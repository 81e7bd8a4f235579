using System;
using VALVINOR.Enums;

namespace VALVINOR
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The display text of an enum member (see EnumHelper.GetDisplayValue).
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            return EnumHelper.GetDisplayValue(value);
        }
    }
}
