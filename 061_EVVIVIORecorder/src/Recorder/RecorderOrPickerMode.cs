namespace VALVINOR.Recorder
{
    /// <summary>
    /// What the recorder or the element picker is started for. Unspecified is the zero value and
    /// is not a mode to start with.
    /// </summary>
    public enum RecorderOrPickerMode
    {
        Unspecified,
        ToUiElement,
        Picker,
        PickerOnly,
        WebPicker,
        OtherWebPicker,
        Recorder,
        DesktopRPA,
        WebAutomation
    }
}
