namespace UIPathConverter.UIPathStructure.Enums
{
    /// <summary>
    /// Kind of a parsed container; the converter picks its conversion by it.
    /// </summary>
    public enum ContainerType
    {
        Sequence,
        Activity,
        Flowchart,
        StateMachine
    }
}
