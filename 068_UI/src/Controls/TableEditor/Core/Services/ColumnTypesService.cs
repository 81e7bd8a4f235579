/*
 * Lists the value types a column may hold, turns cell text into a value of a column's type, and
 * picks a default column width for each type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace UI.Controls.TableEditor.Core.Services
{
    internal sealed class ColumnTypesService
    {
        private static readonly double DateTimeColumnDefaultWidth = 220;

        internal List<Type> AvailableTypes { get; } = new()
        {
            typeof(string),
            typeof(int),
            typeof(double),
            typeof(bool),
            typeof(DateTime),
        };

        private readonly Dictionary<Type, double> _typeToColumnWidthMap = new()
        {
            { typeof(DateTime), DateTimeColumnDefaultWidth }
        };

        /// <summary>
        /// Uses the TypeDescriptor converter of the type. It returns null for null or empty text,
        /// for a type with no converter, and whenever conversion throws. For example, "12" with int
        /// gives 12, while "abc" with int gives null.
        /// </summary>
        internal object? TryParseValue(string value, Type type)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            try
            {
                TypeConverter converter = TypeDescriptor.GetConverter(type);
                if (converter == null)
                {
                    return null;
                }
                return converter.ConvertFromString(value);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// DateTime columns get 220, and every other type falls back to
        /// ColumnsRowsService.DefaultColumnWidth, which is 150.
        /// </summary>
        internal double GetColumnWidth(Type type) => _typeToColumnWidthMap.TryGetValue(type, out var width) ? width : ColumnsRowsService.DefaultColumnWidth;
    }
}
