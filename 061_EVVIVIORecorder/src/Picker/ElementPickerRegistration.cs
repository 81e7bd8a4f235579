using VALVINOR.Recorder;

namespace EVVIVIO.Recorder.Picker
{
    /// <summary>
    /// The registration of an <see cref="IElementPicker"/> that can be selected via a given
    /// <see cref="VALVINOR.Recorder.RecorderOrPickerMode"/>.
    /// </summary>
    /// <param name="PickerMode">The mode.</param>
    /// <param name="Factory">The element picker factory.</param>
    public sealed record ElementPickerRegistration(VALVINOR.Recorder.RecorderOrPickerMode PickerMode, IAbstractFactory<IElementPicker> Factory);
}
