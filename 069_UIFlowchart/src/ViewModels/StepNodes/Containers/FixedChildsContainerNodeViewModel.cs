using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using VALVINOR.Logic;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.ViewModels.StepNodes.Containers;

/// <summary>
/// Контейнер с фиксированными дочерними узлами.
/// </summary>
public class FixedChildsContainerNodeViewModel : ContainerNodeViewModel
{
    /// <summary>
    /// Инициализирует экземпляр класса <see cref="FixedChildsContainerNodeViewModel"/>.
    /// </summary>
    /// <param name="parentContainerNode">Вышестоящий/родительский контейнер.</param>
    /// <param name="step">abstract step.</param>
    /// <param name="flowchart">Блок-схема.</param>
    public FixedChildsContainerNodeViewModel(
        ContainerNodeViewModel? parentContainerNode,
        AbstractStep step,
        FlowchartViewModel flowchart) : base(parentContainerNode, step, flowchart)
    {
        this.WhenActivated(d =>
        {
            // Подписываемся на добавление дочерних узлов.
            ChildNodes
                .ToObservableChangeSet()
                .OnItemAdded(x =>
                {
                    // Удаляем коннекторы у добавленного дочернего узла.
                    RemoveChildNodeConnectors(x);
                })
                .Subscribe()
                .DisposeWith(d);
        
            // Подписываемся на изменения ширины и высоты дочерних узлов
            ChildNodes.ToObservableChangeSet()
                .WhenAnyPropertyChanged(nameof(Width), nameof(Height))
                .WithLatestFrom(Observable.Return(this))
                .Subscribe(tuple => tuple.Item2.RepositionChildItems(tuple.Item1))
                .DisposeWith(d);
        });
    }

    /// <inheritdoc/>
    internal override bool AllowVirtualNodes => false;

    /// <inheritdoc/>
    private protected override void InitConnectors()
    {
        base.InitConnectors();

        // Удаляем внутренний коннектор хэдера
        if (InternalHeaderConnector is not null)
        {
            // Removal happens right after the base adds the inner header connector, so this
            // container has no inner header connection.
            RemoveConnector(InternalHeaderConnector);
        }
    }

    /// <summary>
    /// Удаляет внутренние коннекторы у указанного дочернего узла.
    /// </summary>
    /// <param name="childNode">Дочерний узел.</param>
    private void RemoveChildNodeConnectors(NodeViewModel childNode)
    {
        if (childNode.NodeConnectors is null)
        {
            return;
        }

        // Так как будут происходить удаления во время итерирования, делаем цикл с изменяемым итератором.
        for (int i = 0; i < childNode.NodeConnectors.Count(); )
        {
            NodeConnectorViewModel nodeConnector = childNode.NodeConnectors.ElementAt(i);

            // Если это контейнер и это его левый(внутренний и узкий) хэдер.
            if (childNode is ContainerNodeViewModel childContainer && nodeConnector == childContainer.InternalHeaderConnector)
            {
                // Увеличиваем итератор и пропускаем удаление.
                i++;
            }
            else
            {
                // Выполняем очистку коннектора.
                childNode.RemoveConnector(nodeConnector);
            }
        }
    }

    /// <summary>
    /// Осуществляет репозицию дочерних элементов при изменении размера одного из них.
    /// </summary>
    /// <param name="nodeWhichBoundsAreChanged">Дочерний узел, размер которого изменился.</param>
    private void RepositionChildItems(NodeViewModel nodeWhichBoundsAreChanged)
    {
        if (ChildNodes is null || nodeWhichBoundsAreChanged is null)
        {
            return;
        }

        // Индекс следующего узла.
        int nextIndex = ChildNodes.IndexOf(nodeWhichBoundsAreChanged) + 1;

        // Если существует следующий узел.
        if (ChildNodes.Count > nextIndex && _repositionService is not null)
        {
            NodeViewModel nextNode = ChildNodes[nextIndex];
            // Repositioning starts from the node after the changed one, because the changed node's
            // own position does not move.
            _repositionService.RepositionChildItems(nextNode, false);
        }
    }
}
