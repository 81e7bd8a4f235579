namespace UI.Controls.TableEditor.Core;

/// <summary>
/// Дополнительное событие коллекции <see cref="TableColumnCollection"/>
/// Позволяет вручную оповещать подписчиков о действиях которые не связанные с манипуляциями в коллекции <see cref="TableColumnCollection"/>
/// Или с обновлениями XOffset/XWidth тогда он попросту не нужен потому что <see cref="InternalEffectiveValuesChanged(object, EventArgs)"/>
/// уже занимается синхронизацией с подписчиками.
/// </summary>
internal enum TableColumnAction
{
    // В коллекцию был добавлен новый элемент.
    Added,

    // В коллекции был удалён новый элемент.
    Removed,

    // В коллекции было начало некоторое изменение ширины элемента.
    WidthResizeStarted,

    // В коллекция были примененные любые изменения.
    WidthResize,

    // В коллекции было конец некоторого изменения ширины элемена.
    WidthResizeEnded,

    // В коллекции было начала операции по перемещению колонок.
    DragStarted,

    // В коллекции происходил процесс перемещения колонок.
    Drag,

    // В коллекции закончилась операция по перемещению колонок.
    DragEnded,

    // В коллекции был вызван метод InvalidateType.
    TypeChanged,

    // В коллекции был вызван метод RenameDisplayName.
    NameChanged,

    // В коллекции был вызван метод InvalidateLeft.
    XOffsetChanged
}
