/*
 * Builds a new cell control for a cell model, choosing the control class from the column's
 * SelectedType. The map covers string, int, double, bool and DateTime.
 */
using System;
using System.Collections.Generic;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Cells;

internal static class CellFactory
{
    private static readonly Dictionary<Type, Func<CellModel, Cell>> Map = new()
    {
        { typeof(string), cellModel => new TextBoxCell(cellModel) },
        { typeof(int), cellModel => new IntegerUpDownCell(cellModel) },
        { typeof(double), cellModel => new DoubleUpDownCell(cellModel) },
        { typeof(bool), cellModel => new CheckBoxCell(cellModel) },
        { typeof(DateTime), cellModel => new DateTimePickerCell(cellModel) },
    };

    internal static Cell Create(CellModel cellModel)
    {
        if (Map.TryGetValue(cellModel.ColumnModel.SelectedType, out var cellFactoryMethod))
        {
            return cellFactoryMethod(cellModel);
        }

        // Any other type ends up here. A new column type needs both an entry in the map and a Cell
        // subclass.
        throw new NotSupportedException();
    }
}
