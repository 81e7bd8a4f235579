using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using VALVINOR.Logic;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using UI.DragDrop;
using UI.Flowchart.Enums;
using UI.Flowchart.Models;
using UI.Flowchart.Models.EventArgs;
using UI.Flowchart.Services.ArrowsGenerators;
using UI.Flowchart.Services.ScriptModifiers;
using UI.Flowchart.Services.StepNodes.Container;
using UI.Flowchart.Services.StepNodes.Container.NodesReposition;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.StepNodes.Virtual;
using VALVINOR.Core.Base;

namespace UI.Flowchart.ViewModels.StepNodes.Containers;

/// <summary>
/// Container view model.
/// </summary>
public class ContainerNodeViewModel : NodeViewModel
{
    #region Consts

    /// <summary>
    /// Горизонтальный внутренний отступ. 25 px.
    /// </summary>
    internal const float XPadding = 25;
    /// <summary>
    /// Вертикальный внутренний отступ. 25 px.
    /// </summary>
    internal const float YPadding = 25;

    /// <summary>
    /// Ширина заголовка контейнера по умолчанию в px.
    /// </summary>
    private const float ContainerHeaderDefaultWidth = 200;

    /// <summary>
    /// Высота заголовка контейнера по умолчанию в px.
    /// </summary>
    private const float ContainerHeaderDefaultHeight = 40;

    /// <summary>
    /// Высота области контейнера, если он пустой.
    /// </summary>
    private const float EmptyContentHeight = 72;

    #endregion

    #region Props and Fields

    /// <summary>
    /// Сервис для репозиции дочерних итемов.
    /// </summary>
    private protected NodesRepositionService? _repositionService;

    /// <summary>
    /// Список дочерних элементов, предназначенный для создания выходного списка.
    /// </summary>
    private readonly ISourceList<NodeViewModel> _childNodesSource;

    /// <summary>
    /// Выходной список (только для чтения) дочерних элементов.
    /// </summary>
    private readonly ReadOnlyObservableCollection<NodeViewModel> _childNodesOutput;

    /// <summary>
    /// Сервис для генерации дочерних узлов блок-схемы.
    /// </summary>
    private readonly NodesGenerator _nodesGenerator;

    /// <summary>
    /// Сервис для валидации, может ли контейнер принять те или иные шаги.
    /// </summary>
    private readonly DragOverValidator _dragOverValidator;

    #endregion

    #region Constructors

    /// <summary>
    /// Инициализирует экземпляр класса <see cref="ContainerNodeViewModel"/>.
    /// </summary>
    /// <param name="parentContainerNode">Родительский или вышестоящий в иерархии контейнер.</param>
    /// <param name="step">abstract step.</param>
    /// <param name="flowchart">Блок-схема.</param>
    public ContainerNodeViewModel(
        ContainerNodeViewModel? parentContainerNode,
        AbstractStep step,
        FlowchartViewModel flowchart) : base(parentContainerNode, step, flowchart)
    {
        // A container with no parent is the root, so it registers itself on the flowchart during
        // construction, before any child exists.
        if (IsRoot)
        {
            flowchart.RootNode = this;
        }

        // Создаем список дочерних элементов, предназначенный для создания выходного списка.
        _childNodesSource = new SourceList<NodeViewModel>();

        // Создаем выходной список (только для чтения) дочерних элементов с привязкой к _childNodesSource.
        _ = _childNodesSource.Connect().Bind(out _childNodesOutput).Subscribe();

        // The generator fills _childNodesSource, so ChildNodes is empty until activation generates
        // children. Its callbacks route child node actions and collection changes out through this
        // container's events.
        _nodesGenerator = new NodesGenerator(this, _childNodesSource, RaiseNodeActionEvent,
            RaiseChildCollectionChanged);
        // The validator is given the container itself, so the drag-over rules it applies can
        // depend on this container's state.
        _dragOverValidator = new DragOverValidator(this);
        
        HeaderMinWidth = ContainerHeaderDefaultWidth;
        HeaderHeight = ContainerHeaderDefaultHeight;
        // This seeds IsExpanded from the step. Because the IsExpanded subscription below skips its
        // first value, this initial state does not call ShowChilds, HideChilds or the Step
        // write-back.
        IsExpanded = step.IsExpanded;
        // This makes children's positions limited to the container's bounds.
        RestrictChildNodesPosition = true;

        DropStepCommand = ReactiveCommand.Create<StepDragData>(CommandToDropStep);
        ValidateDragOverCommand = ReactiveCommand.Create<StepDragData>(CommandToValidateDragOver);

        // Обновляем размер контейнера
        UpdateSize(false);

        // Activation order matters. Children are generated first, the reposition service is
        // activated next, and HasChilds is recomputed only after generation has been awaited, so
        // it reflects the generated nodes.
        this.WhenActivated(async (CompositeDisposable d) =>
        {
            // В активном состоянии подключаем генератор дочерних элементов
            await _nodesGenerator.ActivateAsync(d);

            // Активация сервиса для репозиции дочерних элементов.
            _repositionService?.Activate(d);

            // Выполняем обновление состояния привязанной свойств.
            UpdateHasChilds();

            // Подписываемся на событие, срабатывающее при изменении списка дочерних элементов
            ChildCollectionChanged += HandleChildCollectionChanged;

            // Если IsExpanded была изменена во FlowchartStep, то эта подписка обработает данное изменение
            this.WhenAnyValue(x => x.Step.IsExpanded)
                .Select(isExpanded => (isExpanded, this))
                .Subscribe(tuple => tuple.Item2.IsExpanded = tuple.isExpanded)
                .DisposeWith(d);

            // Подписка на изменение IsExpanded: логика отображения/скрытия дочерних элементов
            // и изменение IsVisibility связанного FlowchartStep
            this.WhenAnyValue(x => x.IsExpanded)
                .Skip(1)
                .Select(isExpanded => (isExpanded, this))
                .Subscribe(tuple =>
                {
                    (bool isExpanded, ContainerNodeViewModel node) = tuple;

                    // Showing or hiding children must come before UpdateSize, because UpdateSize
                    // measures only children with Display set.
                    if (isExpanded)
                    {
                        node.ShowChilds();
                    }
                    else
                    {
                        node.HideChilds();
                    }

                    // Here the size is propagated to parents, unlike in the constructor. Arrows
                    // are recalculated after resizing so that their paths use the new bounds.
                    node.UpdateSize(true);
                    node.RecalculateChildArrows();

                    // This writes the state back to the step. The step-to-node subscription above
                    // then sets the same value again, and a [Reactive] setter raises only on
                    // change, so the loop ends there.
                    if (node.Step is not null)
                    {
                        node.Step.IsExpanded = isExpanded;
                    }
                })
                .DisposeWith(d);

            // Подписка на изменение свойства HeaderHeight.
            this.WhenAnyValue(x => x.HeaderHeight)
                .WithLatestFrom(Observable.Return(this))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // Обновляем минимальную позицию дочерних элементов
                    x.Item2.UpdateChildNodesMinPos();
                })
                .DisposeWith(d);

            // Отписываем и деактивируем все внутренности по деактивации объекта
            Disposable.Create(() =>
            {
                // Teardown runs on deactivation. The reposition service and generator are
                // released, and the handler is removed so that a later activation does not add it
                // twice.
                _repositionService?.Deactivate();
                _nodesGenerator.Deactivate();

                ChildCollectionChanged -= HandleChildCollectionChanged;
            })
            .DisposeWith(d);
        });
    }

    #endregion

    #region Public and private methods

    /// <summary>
    /// Коллекция дочерних узлов.
    /// </summary>
    public ReadOnlyObservableCollection<NodeViewModel> ChildNodes => _childNodesOutput;

    /// <summary>
    /// Развернут ли элемент.
    /// </summary>
    [Reactive]
    public bool IsExpanded { get; set; }

    /// <summary>
    /// Происходит ли dragover.
    /// </summary>
    [Reactive]
    public bool IsDragOver { get; set; }

    /// <summary>
    /// Корректен ли dragover.
    /// </summary>
    [Reactive]
    public bool IsDragOverValid { get; private set; }

    /// <summary>
    /// Были ли добавлены дочерние элементы (без учета элементов-заглушек).
    /// </summary>
    [Reactive]
    public bool HasChilds { get; private set; }

    /// <summary>
    /// Команда, вызываемая при сбросе захваченных шагов.
    /// </summary>
    public ReactiveCommand<StepDragData, Unit> DropStepCommand { get; set; }

    /// <summary>
    /// Команда, вызываемая при dragover захваченных шагов.
    /// </summary>
    public ReactiveCommand<StepDragData, Unit> ValidateDragOverCommand { get; set; }

    /// <summary>
    /// Ограничивать ли позицию дочерних элементов его границами.
    /// </summary>
    protected internal bool RestrictChildNodesPosition { get; protected set; }

    /// <summary>
    /// Все дочерние узлы (рекурсивно).
    /// </summary>
    internal IEnumerable<NodeViewModel> NestedChildNodes => EnumerateNestedChildNodes();

    /// <summary>
    /// Все дочерние стрелки (дочерних узлов и самих контейнеров).
    /// </summary>
    internal IEnumerable<ArrowViewModel> ChildArrows
    {
        get
        {
            // This collects the output arrows of direct children only. Nested containers' inner
            // arrows are reached through their own ChildArrows.
            IEnumerable<ArrowViewModel> arrows = ChildNodes
                .Where(x => x.ArrowsGenerator?.GeneratedOutputArrows is not null)
                .SelectMany(x => x.ArrowsGenerator!.GeneratedOutputArrows)
                // Исключаем стрелки к хэдеру контейнера
                .Where(a => a.SourceNodeConnector is not InternalContainerHeaderConnectorViewModel);

            // The container's own output arrows are added as well, so hiding or removing children
            // also affects arrows leaving this container.
            if (ArrowsGenerator is not null)
            {
                arrows = arrows.Concat(ArrowsGenerator.GeneratedOutputArrows);
            }

            return arrows;
        }
    }

    /// <summary>
    /// Является ли данный экземпляр корневым.
    /// </summary>
    internal bool IsRoot => ParentContainerNode is null;

    /// <summary>
    /// Имеет ли контейнер вертикальную ориентацию.
    /// </summary>
    internal bool IsVerticalOrientation => _repositionService is VerticalLeftNodesRepositionService;

    /// <summary>
    /// Коннектор с внутренней стороны контейнера.
    /// </summary>
    internal NodeConnectorViewModel InternalHeaderConnector { get; private set; } = null!;

    /// <summary>
    /// Разрешено ли помещать сюда virtual nodes.
    /// </summary>
    internal virtual bool AllowVirtualNodes => true;

    /// <summary>
    /// Событие, создаваемое при действии над выделенными в контейнере узлами.
    /// </summary>
    internal event EventHandler<NodeActionEventArgs>? NodeActionEvent;

    /// <summary>
    /// Событие, создаваемое при изменении коллекции дочерних элементов.
    /// </summary>
    internal event EventHandler<ChildCollectionChangedEventArgs>? ChildCollectionChanged;

    /// <inheritdoc/>
    public override void Init()
    {
        // The reposition service is created in Init, not in the constructor, so the activation
        // call _repositionService?.Activate does nothing if Init has not run.
        base.Init();

        InitRepositionService();
    }

    /// <summary>
    /// Выполняет рекурсивную репозицию дочерних узлов данного контейнера.
    /// </summary>
    /// <param name="rewriteItemsCurrentPosition">Перезаписывать ли текущую позицию узлов в модели.</param>
    public void RepositionChildNodesRecursive(bool rewriteItemsCurrentPosition)
    {
        // Order is parent first, then each child's minimum position, then its placement, then its
        // own children. Each container is resized last without notifying its parent, because the
        // parent resizes itself after its loop ends.
        SetMinPosRelativeToParent();

        foreach (NodeViewModel childNode in ChildNodes)
        {
            childNode.SetMinPosRelativeToParent();

            RepositionItem(childNode, rewriteItemsCurrentPosition);

            if (childNode is ContainerNodeViewModel childContainer)
            {
                childContainer.RepositionChildNodesRecursive(rewriteItemsCurrentPosition);
            }
        }

        UpdateSize(updateParent: false);
    }

    /// <summary>
    /// Рекурсивно создает дочерние узлы (в том числе и в дочерних контейнерах).
    /// </summary>
    /// <returns>Task.</returns>
    public async Task GenerateChildNodesRecursiveAsync()
    {
        // Создаем дочерние элементы
        await _nodesGenerator.GenerateChildNodesAsync();

        // Для каждого дочернего элемента данного контейнера, если он контейнер, выполняем тот же процесс
        foreach (ContainerNodeViewModel containerChild in ChildNodes.OfType<ContainerNodeViewModel>())
        {
            // Children are generated one container at a time, depth first. Each awaited call
            // finishes before the next sibling starts.
            await containerChild.GenerateChildNodesRecursiveAsync();
        }
    }

    /// <summary>
    /// Рекурсивно генерирует стрелки данного контейнера,
    /// а также его дочерних элементов и дочерних контейнеров.
    /// </summary>
    public void GenerateArrowsRecursive()
    {
        // Arrow updates are started and not awaited, so arrows may still be updating when this
        // method returns.
        _ = _arrowsGenerator?.UpdateArrowsAsync();

        // Для каждого дочернего узла.
        foreach (NodeViewModel childNode in ChildNodes)
        {
            if (childNode is ContainerNodeViewModel containerChild)
            {
                // Если это контейнер, выполняем для него то же самое.
                containerChild.GenerateArrowsRecursive();
            }
            else
            {
                // Если это обычный дочерний элемент, генерируем для него стрелки, если можем.
                _ = childNode.ArrowsGenerator?.UpdateArrowsAsync();
            }
        }
    }

    /// <inheritdoc/>
    internal override void Hide()
    {
        base.Hide();
        // Hiding always cascades to children, whatever IsExpanded is. Show below restores them
        // only when the container is expanded.
        HideChilds();
    }

    /// <inheritdoc/>
    internal override void Show()
    {
        base.Show();
        
        if (IsExpanded)
        {
            ShowChilds();
        }
    }

    /// <inheritdoc/>
    internal override async Task RemoveFromFlowchartAsync()
    {
        // The node is removed first, then its children, and finally the arrows gathered by
        // ChildArrows after the children have been removed.
        await base.RemoveFromFlowchartAsync();

        if (ChildNodes is null)
        {
            return;
        }

        foreach (NodeViewModel childStep in ChildNodes)
        {
            await childStep.RemoveFromFlowchartAsync();
        }

        // Удаляем все стрелки.
        foreach (ArrowViewModel arrow in ChildArrows)
        {
            await arrow.RemoveFromFlowchartAsync();
        }
    }

    /// <inheritdoc/>
    internal override IEnumerable<FlowchartItemViewModel> EnumerateChildItems()
    {
        // Only direct items are yielded here: connectors, then children, then own output arrows.
        // EnumerateNestedChildItems below yields the same items but recurses into each child.
        if (NodeConnectors is not null)
        {
            foreach (NodeConnectorViewModel connector in NodeConnectors)
            {
                yield return connector;
            }
        }

        // Если есть дочерние элементы.
        if (ChildNodes is null)
        {
            yield break;
        }

        for (int i = 0; i < ChildNodes.Count; i++)
        {
            NodeViewModel childNode = ChildNodes[i];
            yield return childNode;
        }

        // Если есть генератор стрелок (все дочерние элементы были созданы).
        if (ArrowsGenerator is null)
        {
            yield break;
        }

        ReadOnlyCollection<ArrowViewModel> outputArrows = ArrowsGenerator.GeneratedOutputArrows;

        for (int i = 0; i < outputArrows.Count; i++)
        {
            ArrowViewModel arrow = outputArrows[i];
            yield return arrow;
        }
    }

    /// <inheritdoc/>
    internal override IEnumerable<FlowchartItemViewModel> EnumerateNestedChildItems()
    {
        // Сначала возвращаем выходные коннекторы, если они есть.
        if (NodeConnectors is not null)
        {
            foreach (NodeConnectorViewModel nodeConnector in NodeConnectors)
            {
                yield return nodeConnector;
            }
        }

        // Затем, если есть дочерние элементы.
        if (ChildNodes is not null)
        {
            // Each child is followed at once by its own nested items, so the output is
            // depth-first, pre-order.
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                NodeViewModel childNode = ChildNodes[i];
                yield return childNode;

                // Рекурсивно сгенерировать nested дочерние элементы.
                foreach (FlowchartItemViewModel nestedChild in childNode.EnumerateNestedChildItems())
                {
                    yield return nestedChild;
                }
            }
        }

        // Если есть генератор стрелок (все дочерние элементы были созданы).
        if (ArrowsGenerator is not null)
        {
            ReadOnlyCollection<ArrowViewModel> outputArrows = ArrowsGenerator.GeneratedOutputArrows;

            for (int i = 0; i < outputArrows.Count; i++)
            {
                ArrowViewModel arrow = outputArrows[i];
                yield return arrow;
            }
        }
    }

    /// <summary>
    /// Обновляет размер контейнера в зависимости от размера и положения дочерних элементов.
    /// </summary>
    /// <param name="updateParent">Пересчитывать ли размер родительского контейнера.</param>
    internal void UpdateSize(bool updateParent = true)
    {
        // Example: a child at X=100 with Width=150 in a container at X=50 gives 100+150-50+25 =
        // 225. A smaller result is raised to HeaderMinWidth, which is 200 by default.
        float newWidth = 0;
        float newHeight = 0;

        // Если дочерние элементы отсутствуют, но существуют элементы-заглушки,
        // или всё еще идет их создание, то необходимо запасти высоту под эту заглушку.
        float textUnderContainerHeight =
            !this.ChildNodes.Any(n => n.HasSize) && IsExpanded
            ? EmptyContentHeight
            : 0;
        
        if (!IsExpanded)
        {
            // Иначе задаем высоту, равную высоте только хэдера.
            newHeight = HeaderHeight;
        }
        else if (ChildNodes is not null && ChildNodes.Count > 0)
        {
            // Hidden children are ignored. If none are displayed, width and height stay 0 and the
            // clamps below set the minimum size.
            IEnumerable<NodeViewModel> displayedChildNodes = ChildNodes.Where(n => n.Display);

            if (displayedChildNodes.Any())
            {
                // Определяем ширину, складывающуюся из позиции самого дальнего во всех направлениях дочернего узла
                // и внутреннего отступа контейнера.
                newWidth = displayedChildNodes.Max(n => n.X + n.Width) - X + XPadding;

                // Определяем высоту контент части контейнера аналогично.
                newHeight = displayedChildNodes.Max(n => n.Y + n.Height) - Y + YPadding;
            }
        }

        // Clamping to positive infinity acts as a lower bound only; there is no upper limit.
        newWidth = Math.Clamp(newWidth, HeaderMinWidth, float.PositiveInfinity);
        newHeight = Math.Clamp(newHeight, HeaderHeight + textUnderContainerHeight, float.PositiveInfinity);

        SetSize(newWidth, newHeight);

        // With true, the resize climbs through every ancestor, since each parent call uses the
        // default true. The constructor passes false, so building a child does not resize its
        // parent.
        if (updateParent)
        {
            // Обновляем размер всех предков контейнера
            ParentContainerNode?.UpdateSize();
        }
    }
    
    /// <summary>
    /// Добавляет новые шаги в контейнер в соответствии с их очередностью.
    /// </summary>
    /// <param name="stepsToDrop">Шаги, которые необходимо добавить.</param>
    /// <param name="dropPositionOnFlowchart">Глобальная позиция на блок-схеме.</param>
    /// <param name="notifyScript">Уведомлять ли нижележащий скрипт об изменениях.</param>
    internal void DropSteps(
        IEnumerable<AbstractStep> stepsToDrop,
        System.Numerics.Vector2? dropPositionOnFlowchart = null,
        bool notifyScript = true)
    {
        if (ChildNodes is null)
        {
            return;
        }

        // Раскрываем контейнер.
        IsExpanded = true;

        // Задаем позицию шага при его дропе на блок-схему.
        if (dropPositionOnFlowchart is not null)
        {
            // Only the first dropped step receives the drop position.
            _ = stepsToDrop.FirstOrDefault()?.SetFlowchartStepPosition(dropPositionOnFlowchart, true);
        }

        // Проходимся по всем добавляемым шагам.
        foreach (AbstractStep step in stepsToDrop)
        {
            // The index is recomputed for every step against the step's current Childs, so earlier
            // insertions in this loop affect later indices. A negative index means there is no
            // step, and the drop is skipped.
            int newStepInsertIndex = GetNewStepInsertIndex(step);

            if (newStepInsertIndex < 0)
            {
                continue;
            }

            // Если в контейнере есть другие дочерние узлы, а также нет существующего ReturnFromContainer,
            // то наряду с добавляемым шагом необходимо добавить еще и шаг возврата из контейнера.
            bool hasOtherChildNodes = ChildNodes.Any(n => n.Step != step);
            // This checks the slot at the insert index, clamped to the last child. A
            // ReturnFromContainer elsewhere in the list does not count.
            bool isReturnFromContainerStepAlreadyExist = IsReturnFromContainerStepAlreadyExist(newStepInsertIndex);

            // Если есть другие дочерние узлы, нет ReturnFromContainer и поддерживается создание Virtual узлов.
            if (hasOtherChildNodes && !isReturnFromContainerStepAlreadyExist && AllowVirtualNodes)
            {
                // Создаем ReturnFromContainer шаг
                AbstractStep returnFromContainerStep = StepFactory.Create(new ReturnFromContainer());

                // The ReturnFromContainer step is inserted at the index before the dropped step,
                // so the dropped step follows it.
                InsertSteps(newStepInsertIndex, notifyScript, returnFromContainerStep, step);
            }
            else
            {
                InsertSteps(newStepInsertIndex, notifyScript, step);
            }
        }
    }

    /// <summary>
    /// Проверяет, принимает ли данный контейнер шаги.
    /// </summary>
    /// <param name="steps">Провеяемые шаги.</param>
    internal void ValidateDragOver(IEnumerable<AbstractStep> steps)
    {
        IsDragOverValid = _dragOverValidator.Validate(steps);
    }

    /// <summary>
    /// The node is passed to the generator, which holds the state of nodes that are being dropped.
    /// </summary>
    internal void AddNodeBeingDropped(NodeViewModel node)
    {
        _nodesGenerator.AddNodeBeingDropped(node);
    }

    /// <summary>
    /// Обновляет минимальное положение дочерних элементов.
    /// </summary>
    internal void UpdateChildNodesMinPos()
    {
        if (ChildNodes is null)
        {
            return;
        }

        // Для каждого дочернего элемента.
        foreach (NodeViewModel node in ChildNodes)
        {
            // Обновляем его минимальную позицию.
            node.SetMinPosRelativeToParent();
        }
    }

    /// <summary>
    /// Определяет индекс дочернего элемента в коллекции дочерних элементов.
    /// </summary>
    /// <param name="node">Дочерний узел.</param>
    /// <returns>Индекс.</returns>
    internal int IndexOf(NodeViewModel node)
    {
        // The index is taken from the source list, which can differ from ChildNodes while the
        // bound output is still catching up.
        return _childNodesSource.Items.IndexOf(node);
    }

    private protected override void InitConnectors()
    {
        base.InitConnectors();
        // The inner header connector sits on the bottom side and is added after the base
        // connectors, so it is always the last one.
        InternalHeaderConnector = new InternalContainerHeaderConnectorViewModel(this, _flowchart, NodeSide.Bottom, 0);
        _nodeConnectors.Add(InternalHeaderConnector);
    }

    private protected override INodeArrowsGenerator InitArrowsGenerator()
    {
        return new ContainerNodeArrowsGenerator(this);
    }
    
    private protected virtual void InitRepositionService()
    {
        // Vertical-left is the default layout. IsVerticalOrientation checks for exactly this
        // service type.
        _repositionService = new VerticalLeftNodesRepositionService(this);
    }

    private protected override void CreateScriptModifiers(List<INodeConnectorScriptModifier> scriptModifiers)
    {
        base.CreateScriptModifiers(scriptModifiers);

        scriptModifiers.Add(new InternalContainerHeaderConnectorScriptModifier(this));
    }

    /// <summary>
    /// Скрывает дочерние элементы.
    /// </summary>
    private void HideChilds()
    {
        if (ChildNodes is null)
        {
            return;
        }

        // Для каждого дочернего элемента.
        foreach (NodeViewModel node in ChildNodes)
        {
            // Скрываем его.
            node.Hide();
        }

        // Для каждой стрелки.
        foreach (ArrowViewModel arrow in ChildArrows)
        {
            // Скрываем ее.
            arrow.Hide();
        }

        // Скрываем стрелку от выхода контейнера (возвращения из контейнера).
        OutputConnections
            .FirstOrDefault(x => x.Arrow.SourceNodeConnector == InternalHeaderConnector)
            ?.Arrow.Hide();
    }

    /// <summary>
    /// Отображает дочерние элементы.
    /// </summary>
    private void ShowChilds()
    {
        if (ChildNodes is null)
        {
            return;
        }

        // Для каждого дочернего элемента.
        foreach (NodeViewModel node in ChildNodes)
        {
            // Отображаем его.
            node.Show();
        }

        // Для каждой стрелки.
        foreach (ArrowViewModel arrow in ChildArrows)
        {
            // Отображаем ее.
            arrow.Show();
        }

        // Отображаем стрелку от выхода контейнера (возвращения из контейнера).
        OutputConnections
            .FirstOrDefault(x => x.Arrow.SourceNodeConnector == InternalHeaderConnector)
            ?.Arrow.Show();
    }

    /// <summary>
    /// Рекурсивно возвращает дочерние узлы.
    /// </summary>
    /// <returns>Коллекция всех дочерних узлов.</returns>
    private IEnumerable<NodeViewModel> EnumerateNestedChildNodes()
    {
        // Если есть дочерние элементы.
        if (ChildNodes is null)
        {
            yield break;
        }

        for (int i = 0; i < ChildNodes.Count; i++)
        {
            NodeViewModel childStep = ChildNodes[i];
            yield return childStep;

            // Если ребенок - контейнер, рекурсивно проходимся и по его дочерним элементам.
            if (childStep is ContainerNodeViewModel childContainer)
            {
                foreach (NodeViewModel childStepFromContainer in childContainer.EnumerateNestedChildNodes())
                {
                    yield return childStepFromContainer;
                }
            }
        }
    }

    #region Commands

    /// <summary>
    /// Вызывает добавление шагов в контейнер в соответствии с их очередностью.
    /// </summary>
    /// <param name="dragData">Данные из StepDragData.</param>
    private void CommandToDropStep(StepDragData dragData)
    {
        DropSteps(dragData.Steps, dragData.DropPositionOnFlowchart);
    }

    /// <summary>
    /// Вызывает валидацию, принимает ли данный контейнер шаги.
    /// </summary>
    /// <param name="dragData">Данные из StepDragData.</param>
    private void CommandToValidateDragOver(StepDragData dragData)
    {
        ValidateDragOver(dragData.Steps);
    }

    #endregion

    #region Children arrows and size

    /// <summary>
    /// Перепозиционирует привязанный дочерний элемент в соответствии с правилами данного контейнера.
    /// </summary>
    /// <param name="childNode">Привязанный дочерний элемент.</param>
    /// <param name="rewriteItemsCurrentPosition">Перезаписывать ли текущую позицию узлов в модели.</param>
    private void RepositionItem(NodeViewModel childNode, bool rewriteItemsCurrentPosition)
    {
        _repositionService?.RepositionChildItem(childNode, rewriteItemsCurrentPosition);
    }

    /// <summary>
    /// Пересчитывает позиции всех дочерних стрелок.
    /// </summary>
    private void RecalculateChildArrows()
    {
        // Для каждого дочернего элемента и всех элементов вглубь.
        foreach (NodeViewModel node in EnumerateNestedChildNodes())
        {
            // Для каждого связанного с ним коннектора.
            foreach (ArrowConnectorViewModel connector in node.OutputConnections.Concat(node.InputConnections))
            {
                // Перерисовываем стрелку.
                connector.Arrow.RecalculateArrowPath();
            }
        }
    }

    #endregion

    #region DroppedSteps

    /// <summary>
    /// Вычисляет индекс, куда необходимо сдропать шаг.
    /// </summary>
    /// <param name="stepToAdd">Добавляемый шаг.</param>
    /// <returns>Индекс.</returns>
    private int GetNewStepInsertIndex(AbstractStep stepToAdd)
    {
        if (Step is null)
        {
            return -1;
        }

        // Если шагу разрешено находиться в любом месте - парковка в конце очереди.
        if (stepToAdd.AllowedPrecedingSiblings is null)
        {
            // A step with no sibling constraint goes to the end, which is an index equal to
            // Childs.Count.
            return Step.Childs.Count;
        }

        // Так как можно расположить шаг после контейнер итема и reset итема и того,
        // и другого может и не быть, то необходимо проверить, какие допустимые предки отсутствуют,
        // а какие имеются. Находим, если имеется, последний допустимый шаг из списка.
        AbstractStep? lastValidSibling = Step.Childs.LastOrDefault(x=>
            x is ExecutableStep executableStep &&
            stepToAdd.AllowedPrecedingSiblings.Contains(executableStep.ActivityType));

        // Если есть валидные шаги, вставляем сразу после него.
        if (lastValidSibling is not null)
        {
            // Example: if the last allowed sibling has Index 2, the new step goes to 3. If nothing
            // qualifies, it goes to 0.
            return lastValidSibling.Index + 1;
        }

        // Иначе вставляем шаг в самое начало.
        return 0;
    }

    /// <summary>
    /// Вставляет указанные шаги в связанный FlowchartStep.
    /// </summary>
    /// <param name="insertIndex">Индекс вставки.</param>
    /// <param name="notifyScript">Уведомлять ли нижележащий скрипт об изменениях.</param>
    /// <param name="stepsToInsert">Вставляемые шаги.</param>
    private void InsertSteps(
        int insertIndex,
        bool notifyScript = true,
        params AbstractStep[] stepsToInsert)
    {
        if (Step is null)
        {
            return;
        }

        // Вставляем шаги.
        Step.Insert(insertIndex, stepsToInsert, notifyScript);
    }

    /// <summary>
    /// Проверяем, существует ли ReturnFromContainer в позиции, которая будет занята потенциально вставляемым шагом.
    /// </summary>
    /// <param name="stepIndexToCheck">Индекс вставляемого шага для проверки.</param>
    /// <returns>Да/Нет.</returns>
    private bool IsReturnFromContainerStepAlreadyExist(int stepIndexToCheck)
    {
        // Step is non-null here because it is reached only after GetNewStepInsertIndex returned a
        // non-negative index, which requires a step.
        if (Step!.Childs.Count == 0)
        {
            return false;
        }

        // Ограничиваем индекс для того, чтобы гарантированно проверить последнюю запись.
        stepIndexToCheck = Math.Clamp(stepIndexToCheck, 0, Step.Childs.Count - 1);

        return Step.Childs[stepIndexToCheck] is ExecutableStep exStep
            && exStep.ActivityType == typeof(ReturnFromContainer);
    }
    #endregion
    
    #region EventHandlers

    /// <summary>
    /// Обрабатывает изменение коллекции дочерних элементов.
    /// </summary>
    /// <param name="sender">Отправитель.</param>
    /// <param name="e">Данные события <see cref="ChildCollectionChangedEventArgs"/>.</param>
    private void HandleChildCollectionChanged(object? sender, ChildCollectionChangedEventArgs e)
    {
        // Пересчитываем наличие дочерних узлов.
        UpdateHasChilds();

        // Пересчитываем размер контейнера.
        UpdateSize();
    }

    /// <summary>
    /// Обновляет свойство HasChilds.
    /// </summary>
    private void UpdateHasChilds()
    {
        // Virtual nodes are placeholders, so a container holding only them reports HasChilds as
        // false.
        HasChilds = _childNodesSource.Items.Any(x => x is not VirtualNodeViewModel);
    }
    #endregion

    private void RaiseNodeActionEvent(NodeViewModel sender, NodeActionEventArgs eventArgs)
    {
        NodeActionEvent?.Invoke(sender, eventArgs);
    }

    private void RaiseChildCollectionChanged(ChildCollectionChangedEventArgs eventArgs)
    {
        ChildCollectionChanged?.Invoke(this, eventArgs);
    }

    #endregion
}
