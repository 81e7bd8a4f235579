namespace UIPathConverter.UIPathStructure.Enums
{
    public enum FlowNodeType
    {
        Step,
        Decision,
        Switch
    }
}
