using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.Services.ArrowsGenerators;

internal interface INodeArrowsGenerator
{
  ReadOnlyCollection<ArrowViewModel> GeneratedOutputArrows { get; }

  void Activate(CompositeDisposable d);

  void Deactivate();

  Task CreateAndDragArrowAsync(NodeConnectorViewModel outputConnector);

  Task UpdateArrowsAsync();

  void AddStepIdToIgnoreList(string stepId);
}
