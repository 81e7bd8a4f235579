using VALVINOR.Logic;

namespace UI.Flowchart.ViewModels.Common;

public interface IStepProvider
{
    AbstractStep Step { get; }
}
