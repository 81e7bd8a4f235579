/*
 * Kinds of step edits, from adding and deleting steps to flowchart position, drag and size
 * changes.
 */
namespace VALVINOR.Logic.Steps
{
    public enum StepManipulationType
    {
        Add,

        Delete,

        OptionChanged,

        PropertyValueChanged,

        SettingPropertyChanged,

        Complex,

        FlowchartStepPositionChanged,

        FlowchartStepsDragged,

        FlowchartStepSizeChanged,
    }
}
