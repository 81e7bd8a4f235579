namespace UI.Controls.ScriptTreeView.GoToArrows.Enums
{
    /// <summary>
    /// Даёт понять что конкретно изменилось в GoToArrowsStore.
    /// </summary>
    internal enum GoToArrowsStoreUpdateReason
    {
        // Изменил ArrowDataCollection сдвинув какой-нибудь TreeItemData.
        ArrowDataAdded,

        // ArrowData была удалена.
        ArrowDataRemoved,

        // Изменилось значение в источнике стрелки.
        ArrowDataSourceUpdated,

        // Изменилось значение в цели стрелки.
        ArrowDataTargetUpdated,

        // Была перемещена третья сущность.
        TreeItemDragAndDropped
    }
}
