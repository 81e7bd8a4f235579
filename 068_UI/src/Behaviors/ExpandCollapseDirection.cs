namespace UI.Behaviors;

/// <summary>
/// Направление разворачивания/сворачивания контрола.
/// </summary>
public enum ExpandCollapseDirection
{
    /// <summary>
    /// Вверх.
    /// </summary>
    Top
}
