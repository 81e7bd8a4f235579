/*
 * View model that holds only a visibility flag, initially false.
 */
using ReactiveUI;

namespace Runner.Core.ViewModels.Parameters;

public class ParameterItemViewModel : ReactiveObject
{
    public bool IsVisible { get; set; } = false;

}
