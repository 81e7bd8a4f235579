namespace UI.Controls.TableEditor.Core;

/// <summary>
/// Дополнительное событие коллекции <see cref="TableRowCollection"/>
/// Позволяет вручную оповещать подписчиков о действиях которые не связанные с манипуляциями в коллекции <see cref="TableRowCollection"/>
/// Или с обновлениями XOffset/XWidth тогда он попросту не нужен потому что <see cref="InternalEffectiveValuesChanged(object, EventArgs)"/>
/// уже занимается синхронизацией с подписчиками.
/// </summary>
internal enum TableRowAction
{
    // В коллекцию был добавлен новый элемент.
    Added,

    // В коллекции был удалён новый элемент.
    Removed,

    // В коллекции было начала операции по перемещению строк.
    DragStarted,

    // В коллекции происходил процесс перемещения строк.
    Drag,

    // В коллекции закончилась операция по перемещению ровк.
    DragEnded,

    // В коллекции был вызван метод InvalidateTop.
    YOffsetChanged
}
