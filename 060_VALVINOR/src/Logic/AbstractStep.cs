/*
 * Models one node in a tree of script steps: each step keeps its parent, an observable list of
 * child steps and an observable list of property values bound to the abstract Properties.
 * Tree-derived values such as GlobalIndex, StepLevel, ScopeName and the nested breakpoint and
 * error flags are never stored; they are recomputed on each read, and the setters and Recalculate
 * and Notify methods only raise change notifications by name so bindings read them again. Every
 * structural, option, value and flowchart change is packed into event arguments and raised on the
 * OnStepManipulation event of the root step, so one subscriber at the root sees the whole tree.
 * The class is serialized as a data contract: OnSerializing writes only non-default property
 * values, and OnDeserialized rebuilds the full value list, options, visibility and handlers.
 * Dispose detaches the handlers the constructor and OnDeserialized attach.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using VALVINOR.Core;
using VALVINOR.Logic.StepPropertyValues;
using VALVINOR.Logic.Steps;
using VALVINOR.Logic.Steps.Events;
using VALVINOR.Properties;

namespace VALVINOR.Logic;

[DataContract(IsReference = true)]
public abstract partial class AbstractStep : PropertyChangedCatcher, IDisposable
{
    #region Fields

    /// <summary>
    /// Maps each property value to the collection its Value held when it was subscribed, so the
    /// Representation handler can be detached from that exact collection later. It is not
    /// serialized, so OnDeserialized creates it anew.
    /// </summary>
    [IgnoreDataMember]
    private IDictionary<StepPropertyValue, INotifyCollectionChanged> _collectionEvents;

    /// <summary>
    /// Set by Dispose(bool) so that a second call returns at once and handlers are not detached
    /// twice.
    /// </summary>
    [IgnoreDataMember]
    private bool _disposed;

    /// <summary>
    /// Backs SerializingValues, which is written under the name "PropertyValues". OnSerializing
    /// fills it with the non-default values, OnSerialized empties it again, and OnDeserialized
    /// copies its content into PropertyValues.
    /// </summary>
    private List<StepPropertyValue> _serializingValues = new List<StepPropertyValue>();

    /// <summary>
    ///     Коллекция дочерних шагов.
    /// </summary>
    private ObservableCollection<AbstractStep> _steps = new ObservableCollection<AbstractStep>();

    /// <summary>
    /// A fresh GUID string for every new instance; a deserialized Id replaces it, and UpdateId
    /// replaces it on demand.
    /// </summary>
    private string _stepUid = Guid.NewGuid().ToString();

    /// <summary>
    /// Not a data member; OnDeserialized sets it back to true, so every loaded step starts
    /// expanded.
    /// </summary>
    private bool _isExpanded = true;

    /// <summary>
    /// The live value list. The constructor subscribes to its CollectionChanged, so every value
    /// added later is wired to this step's handlers.
    /// </summary>
    private ObservableCollection<StepPropertyValue> _propertyValues = new ObservableCollection<StepPropertyValue>();

    #endregion
    #region Prorerties

    /// <summary>
    ///     Список опций в выпадающем списке исполнения.
    /// </summary>
    public virtual List<string> ParametersOptions { get; } = new List<string>();

    /// <summary>
    ///     Список опций.
    /// </summary>
    public virtual List<StepOption> StepOptions { get; } = new List<StepOption>();

    /// <summary>
    ///     Коллекция свойств шага.
    /// </summary>
    public abstract IReadOnlyList<Property> Properties { get; }

    /// <summary>
    ///     Устанавливает значение настройки шага.
    /// </summary>
    public abstract void SetSettingValue(string settingName, object value, bool globalEvent = true);

    /// <summary>
    ///     Свойства шага и их значения
    /// </summary>
    [DataMember(Name = "PropertyValues")]
    private List<StepPropertyValue> SerializingValues { get { return _serializingValues; } set { if (Equals(SerializingValues, value)) { return; } _serializingValues = value; RaisePropertyChanged("SerializingValues"); } }

    /// <summary>
    ///     Коллекция шагов-детей.
    /// </summary>
    [DataMember]
    public ObservableCollection<AbstractStep> Childs { get { return _steps; } private set { if (Equals(Childs, value)) { return; } _steps = value; RaisePropertyChanged("HaveChilds"); RaisePropertyChanged("GlobalIndex"); RaisePropertyChanged("ScopeName"); RaisePropertyChanged("LastNestedChildGlobalIndex"); RaisePropertyChanged("Index"); RaisePropertyChanged("IsAnyNestedChildHasBreakpoint"); RaisePropertyChanged("IsAnyNestedChildHasError"); RaisePropertyChanged("PreviousStep"); RaisePropertyChanged("NextStep"); RaisePropertyChanged("HasAnyEnabledExecutableChildStep"); RaisePropertyChanged("Childs"); } }

    /// <summary>
    /// Serialized through Parent. With IsReference on the contract, the parent and child references
    /// form a cycle that is written once and restored as shared objects.
    /// </summary>
    private AbstractStep _parent;

    /// <summary>
    ///     Родитель шага
    /// </summary>
    [DataMember]
    public virtual AbstractStep Parent
    {
        get { return _parent; }
        protected set
        {
            if (Equals(_parent, value))
            {
                return;
            }
            // Every name raised below depends on the parent chain, so each must be re-read after
            // the parent changes; "Parent" itself is raised last.
            _parent = value;
            RaisePropertyChanged("RootStep");
            RaisePropertyChanged("GlobalIndex");
            RaisePropertyChanged("ScopeName");
            RaisePropertyChanged("LastNestedChildGlobalIndex");
            RaisePropertyChanged("IsRoot");
            RaisePropertyChanged("Index");
            RaisePropertyChanged("StepLevel");
            RaisePropertyChanged("PreviousStep");
            RaisePropertyChanged("NextStep");
            RaisePropertyChanged("Parent");
        }
    }

    /// <summary>
    ///     GUID шага.
    /// </summary>
    [DataMember]
    public string Id { get { return _stepUid; } private set { if (string.Equals(_stepUid, value, StringComparison.Ordinal)) { return; } _stepUid = value; RaisePropertyChanged("Id"); } }

    /// <summary>
    ///     Корневой шаг.
    /// </summary>
    public AbstractStep RootStep
    {
        get
        {
            // A root returns itself; otherwise the loop climbs one parent per pass until a step
            // without a parent is reached.
            if (IsRoot)
            {
                return this;
            }

            // Example: for a step at level 2, current goes parent (level 1) then grandparent
            // (level 0, IsRoot), which is returned.
            var current = Parent;
            while (!current.IsRoot)
            {
                current = current.Parent;
            }

            return current;
        }
    }

    /// <summary>
    ///     Признак корневого шага.
    /// </summary>
    public bool IsRoot => Parent == null;

    /// <summary>
    ///     Признак, имеет ли шаг дочерние.
    /// </summary>
    public bool HaveChilds => Childs != null && Childs.Count > 0;

    /// <summary>
    ///     Признак того, что раскрыт шаг.
    /// </summary>
    public bool IsExpanded
    {
        get { return _isExpanded; }
        set { if (_isExpanded == value) { return; } _isExpanded = value; RaisePropertyChanged("IsExpanded"); }
    }

    /// <summary>
    ///     Положение шага среди дочерних у родителя.
    /// </summary>
    public int Index => IsRoot ? 0 : Parent.Childs.IndexOf(this);

    /// <summary>
    ///     Уровень шага.
    /// </summary>
    public int StepLevel
    {
        get
        {
            // Depth is counted recursively up the parent chain: the root is 0, its children 1 and
            // their children 2.
            if (Parent != null)
            {
                return Parent.StepLevel + 1;
            }

            return 0;
        }
    }

    /// <summary>
    ///     Имя области видимости шага.
    /// </summary>
    public string ScopeName
    {
        get
        {
            // Children of the root and the root itself share the script-level scope name. Deeper
            // steps are scoped by their parent's title; the script name stays to be filled in, as
            // in the script-level name.
            if (Parent != null && Parent.StepLevel != 0)
            {
                return LocalizedStrings.VariableScope_ScopeNameFormat.Replace("{0}", Parent.Title);
            }

            return LocalizedStrings.VariableScope_ScriptName;
        }
    }

    /// <summary>
    ///     Уникальный идентификатор.
    /// </summary>
    public int GlobalIndex
    {
        get
        {
            if (IsRoot)
            {
                return 0;
            }

            // The flag is shared with CountOfPreviousSteps by ref and stops the walk as soon as
            // this step is reached.
            var previousStepsCounted = false;
            // The result is this step's position in a depth-first, parent-before-children walk
            // from the root, with the root at 0. Example: root with children A (which holds A1)
            // and B gives A = 1, A1 = 2, B = 3.
            return CountOfPreviousSteps(RootStep, 0, ref previousStepsCounted);
        }
    }

    /// <summary>
    ///     Уникальный идентификатор для последнего дочернего шага с учетом вложенности (любого уровня).
    /// </summary>
    public int LastNestedChildGlobalIndex
    {
        get
        {
            // Follows the last child downward until a step without children is found and returns
            // that leaf's GlobalIndex. Example: in root → [A → [A1], B], A gives 2 (A1) and the
            // root gives 3 (B).
            if (HaveChilds)
            {
                var childSteps = Childs;
                return childSteps[childSteps.Count - 1].LastNestedChildGlobalIndex;
            }

            return GlobalIndex;
        }
    }

    /// <summary>
    ///     Имеет ли хотя бы один из внутренний шагов точку останова (включая вложенность любого уровня).
    /// </summary>
    public bool IsAnyNestedChildHasBreakpoint
    {
        get
        {
            // Direct children are checked first; only if none has a breakpoint is the check
            // repeated recursively in each child's subtree. A step with no children yields false.
            var hasBreakpoint = Childs.Any(x => x.HaveBreakPoint);
            if (!hasBreakpoint)
            {
                return Childs.Any(x => x.IsAnyNestedChildHasBreakpoint);
            }

            return hasBreakpoint;
        }
    }

    /// <summary>
    ///     Имеет ли хотя бы один из внутренний шагов ошибки (включая вложенность любого уровня).
    /// </summary>
    public bool IsAnyNestedChildHasError
    {
        get
        {
            // Same two-stage search as the breakpoint flag, using each child's HaveErrors, which
            // counts only visible property values.
            var haveErrors = Childs.Any(x => x.HaveErrors);
            if (!haveErrors)
            {
                return Childs.Any(x => x.IsAnyNestedChildHasError);
            }

            return haveErrors;
        }
    }

    /// <summary>
    /// Walks the tree depth-first from rootStep and returns how many steps come before this one.
    /// countOfSteps is passed in and returned through each call, and previousStepsCounted, shared
    /// by ref, freezes the count once this step is met. If this step is never met through Childs,
    /// the result is the number of all descendants of rootStep.
    /// </summary>
    private int CountOfPreviousSteps(AbstractStep rootStep, int countOfSteps, ref bool previousStepsCounted)
    {
        // After the target has been found, further calls return the count unchanged.
        if (previousStepsCounted)
        {
            return countOfSteps;
        }

        // Reaching the target records it and returns the count of steps visited before it.
        if (rootStep == this)
        {
            previousStepsCounted = true;
            return countOfSteps;
        }

        // The children are visited in list order, each subtree before the next sibling.
        if (rootStep.HaveChilds)
        {
            foreach (var child in rootStep.Childs)
            {
                if (previousStepsCounted)
                {
                    break;
                }

                countOfSteps = CountOfPreviousSteps(child, countOfSteps, ref previousStepsCounted);
                // Counts the child just visited, including the found target once. This is why the
                // root's first child gets 1 rather than 0. Trace for B in root → [A → [A1], B]: A1
                // adds 1 inside A, A adds 1 for 2, and B is found and then counted, giving 3.
                countOfSteps++;
            }
        }

        return countOfSteps;
    }
    #endregion


    internal AbstractStep PreviousStep
    {
        get
        {
            // Needs a parent: the siblings are read from Parent.Childs.
            var steps = Parent.Childs;

            var currentStepIndex = steps.IndexOf(this);
            // The first child has no previous sibling and gets null; any other child gets the
            // sibling just before it.
            if (currentStepIndex == steps.IndexOf(steps.First()))
            {
                return null;
            }

            return steps[currentStepIndex - 1];
        }
    }

    internal AbstractStep NextStep
    {
        get
        {
            // Mirrors PreviousStep: the last child gets null and any other child gets the sibling
            // just after it.
            var steps = Parent.Childs;

            var currentStepIndex = steps.IndexOf(this);
            if (currentStepIndex == steps.IndexOf(steps.Last()))
            {
                return null;
            }

            return steps[currentStepIndex + 1];
        }
    }

    internal bool HasAnyEnabledExecutableChildStep
    {
        get
        {
            if (Childs != null)
            {
                // Only children of type ExecutableStep count. The result is true when at least one
                // of them has EnableStatus set; with no children, or none executable, it is false.
                var executableSteps = Childs.OfType<ExecutableStep>();
                if (executableSteps.Any())
                {
                    return executableSteps.Any(step => step.EnableStatus);
                }
            }

            return false;
        }
    }

    #region Actions

    #region For QLicense

    /// <summary>
    ///     Пиктограмма.
    /// </summary>
    public virtual Uri Icon => new Uri("pack://application:,,,/Core;component/BaseActivities/Icons/default.png");

    /// <summary>
    ///     Отображаемое название шага.
    /// </summary>
    public virtual string Title { get; }

    /// <summary>
    /// Слово разработчика о шаге
    /// </summary>
    public virtual string Representation { get { return ""; } }

    /// <summary>
    /// Пиктограмма шага
    /// </summary>
    public virtual byte[] ImageData { get; }
    #endregion

    /// <summary>
    /// Defaults to true. The HaveBreakPoint setter does not consult it.
    /// </summary>
    public virtual bool CanHaveBreakPoint => true;

    /// <summary>
    /// Setting HaveBreakPoint raises only this step's own notification. Ancestors'
    /// IsAnyNestedChildHasBreakpoint is refreshed by NotifyParentsIsAnyNestedChildHasBreakpoint or
    /// by a change in their child lists.
    /// </summary>
    private bool _haveBreakPoint;
    /// <summary>
    ///     Точка остановки.
    /// </summary>
    public bool HaveBreakPoint { get { return _haveBreakPoint; } set { if (_haveBreakPoint == value) { return; } _haveBreakPoint = value; RaisePropertyChanged("HaveBreakPoint"); } }

    /// <summary>
    ///     Признак того, что в данном шаге есть ошибки.
    /// </summary>
    public virtual bool HaveErrors => PropertyValues.Any(x => x.IsVisible && x.HaveErrors);

    /// <summary>
    ///     Текст с информацией об ошибках в шаге.
    /// </summary>
    public string ErrorString
    {
        get
        {
            // Builds one line per error as "ScreenName: error". Unlike HaveErrors it does not
            // filter by IsVisible, so errors of hidden values are listed too.
            var sb = new StringBuilder();
            var propertyValues = PropertyValues.Where(x => x.HaveErrors);
            foreach (var propertyValue in propertyValues)
            {
                foreach (var error in propertyValue.Errors)
                {
                    sb.AppendLine(propertyValue.Property.ScreenName + ": " + error);
                }
            }

            return sb.ToString();
        }
    }
    /// <summary>
    ///     Признак того, что в данном шаге есть предупреждения.
    /// </summary>
    public virtual bool HasWarnings => PropertyValues.Any(x => x.IsVisible && x.HasWarnings);

    /// <summary>
    ///     Текст с информацией о предупреждениях в шаге.
    /// </summary>
    public string WarningString
    {
        get
        {
            // One line per warning as "ScreenName: warning", again including hidden values, unlike
            // HasWarnings.
            var sb = new StringBuilder();
            var propertyValues = PropertyValues.Where(x => x.HasWarnings);
            foreach (var propertyValue in propertyValues)
            {
                foreach (var warning in propertyValue.Warnings)
                {
                    sb.AppendLine(propertyValue.Property.ScreenName + ": " + warning);
                }
            }

            return sb.ToString();
        }
    }

    /// <summary>
    ///     Коллекция значений свойств шага.
    /// </summary>
    [IgnoreDataMember]
    public ObservableCollection<StepPropertyValue> PropertyValues { get { return _propertyValues; } private set { if (Equals(PropertyValues, value)) { return; } _propertyValues = value; RaisePropertyChanged("HaveErrors"); RaisePropertyChanged("ErrorString"); RaisePropertyChanged("HasWarnings"); RaisePropertyChanged("WarningString"); RaisePropertyChanged("InPropertyValues"); RaisePropertyChanged("OutPropertyValues"); RaisePropertyChanged("PropertyValues"); } }

    /// <summary>
    ///     Параметры входа
    /// </summary>
    public IEnumerable<StepPropertyValue> InPropertyValues
    {
        get
        {
            // Yields null rather than an empty sequence when PropertyValues is null; otherwise
            // only values whose Property is marked IsIn are returned.
            var collection = PropertyValues;
            return collection?.Where(x => x.Property.IsIn);
        }
    }

    /// <summary>
    ///     Параметры выхода
    /// </summary>
    public IEnumerable<StepPropertyValue> OutPropertyValues
    {
        get
        {
            // Same as InPropertyValues, keeping values whose Property is marked IsOut.
            var collection = PropertyValues;
            return collection?.Where(x => x.Property.IsOut);
        }
    }

    /// <summary>
    /// Index of the chosen entry in StepOptions, or null when none is chosen. It is serialized, and
    /// RebuildOptions sets or clears it after loading.
    /// </summary>
    private int? selectedOptionId;
    /// <summary>
    ///     ID выбранного варианта исполнения шага.
    /// </summary>
    [DataMember]
    public int? SelectedOptionId { get { return selectedOptionId; } protected set { if (Equals(SelectedOptionId, value)) { return; } selectedOptionId = value; RaisePropertyChanged("SelectedOptionItem"); RaisePropertyChanged("SelectedOptionId"); } }

    /// <summary>
    ///     Выбранная опция запуска под капотом.
    /// </summary>
    public StepOption SelectedOptionItem
    {
        get
        {
            // With no selection the item is null; otherwise the stored id is used directly as an
            // index into StepOptions, so it has to lie within that list.
            if (!SelectedOptionId.HasValue)
            {
                return null;
            }
            return StepOptions[SelectedOptionId.Value];
        }
        set
        {
            // Picking the item already selected does nothing. Otherwise the item's position in
            // StepOptions goes through SetOption, which updates visibility and raises the root
            // event.
            if (SelectedOptionItem == value)
            {
                return;
            }
            SetOption(StepOptions.IndexOf(value));
            RaisePropertyChanged("SelectedOptionItem");
        }
    }

    #region Дополнительные параметры
    /// <summary>
    ///     Признак того, что шаг отвечает за цикл.
    /// </summary>
    public virtual bool IsLoop { get; } = false;

    /// <summary>
    ///     Признак того, что шаг представляет собой:
    ///     последовательность, группу, обработку исключений, выполнить приложение, связаться с администратором,
    ///     состояние.
    /// </summary>
    public virtual bool IsManager { get; } = false;

    public virtual bool IsTryCatch { get; } = false;

    /// <summary>
    /// Add and Insert throw unless a derived step overrides this to true; UnSafeAdd skips the
    /// check.
    /// </summary>
    public virtual bool CanHasChilds { get; } = false;

    public virtual bool IsGptAssisted { get; } = false;

    public virtual bool HaveObjectsToClose { get; } = false;

    public virtual ReadOnlyCollection<Type> AllowedChildren { get; } = null;

    public virtual ReadOnlyCollection<Type> AllowedParents { get; } = null;

    public virtual ReadOnlyCollection<Type> AllowedPrecedingSiblings { get; } = null;

    public virtual ReadOnlyCollection<Type> AllowedSubsequentSiblings { get; } = null;

    public virtual bool CanBeDeleted { get; } = true;

    public virtual bool IsDragable { get; } = true;

    public virtual bool IsExecutable => true;

    public virtual bool IsDisplayedAsTree { get; } = false;

    /// <summary>
    ///     Id of <see cref="GoToLabel" /> if current step is <see cref="GoToTarget" />. Or null otherwise.
    /// </summary>
    public virtual string GoToTargetId { get; } = null;

    #endregion

    /// <summary>
    /// Событие, которое бросает шаг в корень шага.
    /// </summary>
    protected internal event EventHandler<StepManipulationEventArgs> OnStepManipulation;

    /// <summary>
    /// Бросает событие в корень шага.
    /// </summary>
    /// <param name="step">Шаг источник</param>
    /// <param name="args">Данные о событии</param>
    protected void RaiseRootStepManipulationEvent(AbstractStep step, StepManipulationEventArgs args)
    {
        // The event is read from the root step, not from this one, so handlers must subscribe on
        // the root. The passed step becomes the sender. With no handler at the root, nothing
        // happens.
        RootStep.OnStepManipulation?.Invoke(step, args);
    }


    #endregion
    #region Public methods

    /// <summary>
    /// The two subscriptions wire property values that are added later and refresh the nested
    /// breakpoint and error flags when children are added or removed.
    /// </summary>
    protected AbstractStep()
    {
        _collectionEvents = new Dictionary<StepPropertyValue, INotifyCollectionChanged>();
        PropertyValues.CollectionChanged += OnPropertyValues_CollectionChanged;
        Childs.CollectionChanged += HandleChildCollectionChanged;
    }

    /// <summary>
    /// The walk starts at step.Parent, so a step is never its own ancestor. Example: for root → A →
    /// A1, root.IsAncestorOf(A1) and A.IsAncestorOf(A1) are true, and A1.IsAncestorOf(A) is false.
    /// A null step throws ArgumentNullException.
    /// </summary>
    public bool IsAncestorOf(AbstractStep step)
    {
        if (step == null)
        {
            throw new ArgumentNullException(nameof(step));
        }

        var result = false;
        var current = step.Parent;
        while (current != null)
        {
            if (this == current)
            {
                result = true;
                break;
            }

            current = current.Parent;
        }

        return result;
    }

    /// <summary>
    ///     Обновить уникальный номер шага.
    /// </summary>
    public void UpdateId(bool withChildren = false)
    {
        // With withChildren the whole subtree gets new GUIDs, depth-first; otherwise only this
        // step does.
        Id = Guid.NewGuid().ToString();
        if (withChildren)
        {
            foreach (var child in Childs)
            {
                child.UpdateId(true);
            }
        }
    }

    /// <summary>
    ///     Устанавливает видимость для колонки с значениями.
    /// </summary>
    internal void ResetPropertyValueVisibility()
    {
        // Re-runs the visibility rule for every value; used after the selected option changes or
        // after loading.
        foreach (var item in PropertyValues)
        {
            SetPropertyValueVisibility(item);
        }
    }

    /// <summary>
    ///     Устанавливает видимость для значения свойства.
    /// </summary>
    internal void SetPropertyValueVisibility(StepPropertyValue spv)
    {
        // A value is visible when it has a Property and that Property is not tied to options
        // (empty Options), or no option is selected, or the selected id is listed. Example:
        // Options {0, 2} is hidden with option 1 and visible with option 2 or with no selection. A
        // value without a Property is always hidden.
        var visibility = false;
        if (spv.Property != null)
        {
            if ((spv.Property.Options.Length == 0) ||
                (!SelectedOptionId.HasValue || (spv.Property.Options.Contains(SelectedOptionId.Value))))
            {
                visibility = true;
            }
        }
        spv.IsVisible = visibility;
    }

    /// <summary>
    ///     Возвращает свойство шага
    /// </summary>
    /// <param name="propertyName">Имя свойства</param>
    /// <returns>PropertyValue</returns>
    internal Property GetProperty(string propertyName)
    {
        // Matches the Name exactly and throws a plain Exception naming the property and the step's
        // Title when none matches.
        var prop = Properties.FirstOrDefault(p => p.Name == propertyName);
        if (prop == null)
        {
            throw new Exception("На найдено свойство '" + propertyName + "' у шага " + Title);
        }
        return prop;
    }

    /// <summary>
    ///     Возвращает значение параметра шага
    /// </summary>
    /// <param name="property">Свойство</param>
    /// <returns>StepPropertyValue</returns>
    internal StepPropertyValue GetPropertyValue(Property property)
    {
        // Matches the value by the property's Name, not by the Property object, and throws when
        // the step has no value under that name.
        var item = PropertyValues.FirstOrDefault(item => item.PropertyName == property.Name);
        if (item == null)
        {
            throw new Exception("У шага " + Title + " не найдено свойство " + property.ScreenName);
        }
        return item;
    }

    /// <summary>
    ///     Устанавливает значение параметра шага
    /// </summary>
    /// <param name="property">Свойство</param>
    /// <param name="value">Значение</param>
    public void SetPropertyValue(Property property, object value)
    {
        // Representation is raised after the value is stored, so a bound display reads it again.
        GetPropertyValue(property).Value = value;
        RaisePropertyChanged("Representation");
    }

    /// <summary>
    ///     Устанавливает значение параметра шага по имени
    /// </summary>
    /// <param name="propertyName">Имя свойства</param>
    /// <param name="value">Значение</param>
    public void SetPropertyValue(string propertyName, object value)
    {
        // The name must exist both in Properties and among the PropertyValues; either lookup
        // throws otherwise.
        var prop = GetProperty(propertyName);
        SetPropertyValue(prop, value);
    }

    /// <summary>
    ///     Устанавливает выражение параметра шага
    /// </summary>
    /// <param name="property">Свойство</param>
    /// <param name="expression">Выражение</param>
    public void SetPropertyExpression(Property property, string expression)
    {
        GetPropertyValue(property).Expression = expression;
        RaisePropertyChanged("Representation");
    }

    /// <summary>
    ///     Устанавливает выражение параметра шага по имени
    /// </summary>
    /// <param name="propertyName">Имя свойства</param>
    /// <param name="expression">Выражение</param>
    public void SetPropertyExpression(string propertyName, string expression)
    {
        var prop = GetProperty(propertyName);
        SetPropertyExpression(prop, expression);
    }

    /// <summary>
    ///     Устанавливает XPath параметра шага по имени
    /// </summary>
    public void SetPropertyXPathSettings(string propertyName, VALVINOR.XPath.XPathSettings xpathSettings)
    {
        // Both lookups throw when the name is unknown; Representation is then raised as for values
        // and expressions.
        GetPropertyValue(GetProperty(propertyName)).XPathSettings = xpathSettings;
        RaisePropertyChanged("Representation");
    }

    /// <summary>
    ///     Устанавливает опцию шага
    /// </summary>
    /// <param name="optionId">ID опции в StepOptions</param>
    public void SetOption(int optionId, bool withEvent = true)
    {
        // With no option selected before, the event gives -1 as the old option.
        var oldSelectedOptionId = SelectedOptionId;
        // The option is stored before visibility is reset, because SetPropertyValueVisibility
        // reads SelectedOptionId.
        SelectedOptionId = optionId;
        RaisePropertyChanged("Representation");
        RaisePropertyChanged("PropertyValues");

        ResetPropertyValueVisibility();

        var optionArgs = new OptionChangeEventArgs
        {
            Step = this,
            OldOptionValue = oldSelectedOptionId ?? -1,
            NewOptionValue = optionId,
            IsGlobalEvent = withEvent
        };
        // The root event is raised in every case; withEvent only sets IsGlobalEvent in the
        // arguments and does not suppress the event.
        RaiseRootStepManipulationEvent(this, optionArgs);
    }

    /// <summary>
    /// Recurses depth-first over the children; the base step has nothing of its own to prepare.
    /// </summary>
    internal virtual void Prepare()
    {
        if (HaveChilds)
        {
            foreach (var step in Childs)
            {
                step.Prepare();
            }
        }
    }

    internal void Detach(bool withEvent = true)
    {
        // Acts only when the step has a parent and actually appears in its Childs; otherwise it
        // does nothing.
        if (Parent != null && Index >= 0)
        {
            var currentParent = Parent;
            var args = new DeleteStepsEventArgs
            {
                IsGlobalEvent = withEvent,
                DeletededSteps = new List<ManipulatedStep> { new ManipulatedStep(this) }
            };
            // The delete event is raised through the old parent before removal, so it reaches the
            // old root while the step still has its Parent and Index.
            currentParent.RaiseRootStepManipulationEvent(this, args);

            Parent.Childs.Remove(this);
            Parent.RecalculateHaveChilds();
            Parent.RecalculateLastNestedChildGlobalIndex();
            // Cleared last, because the lines above still read Parent. The setter raises the
            // tree-dependent notifications for the detached step.
            Parent = null;
        }
    }

    /// <summary>
    /// Appends without checking CanHasChilds. Each step is detached first, which raises a delete
    /// event at its old root, so a step already among these children is moved to the end. One
    /// AddStepsEventArgs listing all the steps is raised after the loop.
    /// </summary>
    protected void UnSafeAdd(AbstractStep[] steps, bool withEvent = true)
    {
        var manipulatedSteps = new List<ManipulatedStep>();

        foreach (var step in steps)
        {
            step.Detach();
            Childs.Add(step);
            step.Parent = this;
            manipulatedSteps.Add(new ManipulatedStep(step));
        }

        var args = new AddStepsEventArgs { ManipulatedSteps = manipulatedSteps, IsGlobalEvent = withEvent };
        RaiseRootStepManipulationEvent(this, args);

        RecalculateHaveChilds();
        RecalculateLastNestedChildGlobalIndex();
    }

    /// <summary>
    ///     Добавляет шаг к детям
    /// </summary>
    /// <param name="step">Шаг</param>
    public void Add(AbstractStep step, bool withEvent = true)
    {
        if (!CanHasChilds)
        {
            throw new Exception("Данный шаг не предполагает использование дочерних шагов.");
        }

        UnSafeAdd(new[] { step }, withEvent);
    }

    /// <summary>
    ///     Добавляет шаги к детям
    /// </summary>
    /// <param name="steps">Шаги</param>
    public void Add(AbstractStep[] steps, bool withEvent = true)
    {
        if (!CanHasChilds)
        {
            throw new Exception("Данный шаг не предполагает использование дочерних шагов.");
        }

        UnSafeAdd(steps, withEvent);
    }

    /// <summary>
    ///     Вставляет шаг к детям на конкретный номер
    /// </summary>
    public void Insert(int index, AbstractStep step, bool withEvent = true) => Insert(index, new[] { step }, withEvent);

    /// <summary>
    ///     Вставляет шаг к детям на конкретный номер
    /// </summary>
    public void Insert(int index, AbstractStep[] steps, bool withEvent = true)
    {
        if (!CanHasChilds)
        {
            throw new Exception("Данный шаг не предполагает использование дочерних шагов.");
        }

        // A negative index is clamped to 0, and an index equal to Count appends through Add. An
        // index greater than Count makes Childs.Insert throw ArgumentOutOfRangeException.
        if (index < 0)
        {
            index = 0;
        }

        if (Childs.Count == index)
        {
            Add(steps, withEvent);
            return;
        }

        var manipulatedSteps = new List<ManipulatedStep>();

        foreach (var step in steps)
        {
            // Detaching a step that already sits before the target index shifts later items
            // left, so the target is moved back one. For example, moving the child at position 1
            // to index 3 lands at position 2 after removal, which keeps it before the item that
            // was at 3.
            if (Childs.Contains(step) && step.Index < index)
            {
                index--;
            }

            step.Detach();
            Childs.Insert(index, step);
            step.Parent = this;
            manipulatedSteps.Add(new ManipulatedStep(step));

            // Advancing the index keeps the steps in the given order. Example: inserting [X, Y] at
            // 2 puts X at 2 and Y at 3.
            index++;
        }

        var args = new AddStepsEventArgs { ManipulatedSteps = manipulatedSteps, IsGlobalEvent = withEvent };
        RaiseRootStepManipulationEvent(this, args);

        RecalculateHaveChilds();
        RecalculateLastNestedChildGlobalIndex();
    }

    /// <summary>
    ///     Перерасчитывает глобальный индекс
    /// </summary>
    public void RecalculateGlobalIndex()
    {
        // Only raises the notification; GlobalIndex is recomputed when it is next read.
        RaisePropertyChanged("GlobalIndex");
    }

    /// <summary>
    ///     Перерасчитывает признак того, что у шага есть дочерние
    /// </summary>
    public void RecalculateHaveChilds()
    {
        RaisePropertyChanged("HaveChilds");
    }

    /// <summary>
    ///     Перерасчитывает глобальный индекс последнего вложенного дочернего шага
    /// </summary>
    public void RecalculateLastNestedChildGlobalIndex()
    {
        // Raises the notification on this step and then on each ancestor up to, but not including,
        // the root, whose value is never raised here.
        if (!IsRoot)
        {
            RaisePropertyChanged("LastNestedChildGlobalIndex");
            Parent?.RecalculateLastNestedChildGlobalIndex();
        }
    }

    public void RecalculateGoToTargetId()
    {
        RaisePropertyChanged("GoToTargetId");
    }

    /// <summary>
    /// Starts at the parent and stops before the root, so neither this step nor the root gets the
    /// notification.
    /// </summary>
    public void NotifyParentsIsAnyNestedChildHasBreakpoint()
    {
        var parent = Parent;
        while (parent != null && !parent.IsRoot)
        {
            parent.RaisePropertyChanged("IsAnyNestedChildHasBreakpoint");
            parent = parent.Parent;
        }
    }

    public void NotifyParentsIsAnyNestedChildHasError()
    {
        var parent = Parent;
        while (parent != null && !parent.IsRoot)
        {
            parent.RaisePropertyChanged("IsAnyNestedChildHasError");
            parent = parent.Parent;
        }
    }

    /// <summary>
    /// Creates the value used for a property that has no value after loading; derived steps can
    /// override it to build a more specific value.
    /// </summary>
    protected virtual StepPropertyValue BuildDefalultStepPropertyValue(Property property)
    {
        return new StepPropertyValue(property);
    }
    #endregion
    #region Private
    /// <summary>
    /// Adding or removing a child can change this step's nested breakpoint and error flags and
    /// those of its ancestors, so all of them are raised.
    /// </summary>
    private void HandleChildCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        RaisePropertyChanged("IsAnyNestedChildHasBreakpoint");
        NotifyParentsIsAnyNestedChildHasBreakpoint();

        RaisePropertyChanged("IsAnyNestedChildHasError");
        NotifyParentsIsAnyNestedChildHasError();
    }


    /// <summary>
    /// Runs after loading. First, each value is linked to the current Property with the same name;
    /// next, values still left without a Property are removed; finally, a default value is added
    /// for each property that has none. Example: saved values for names a and x with Properties a
    /// and b: a is linked, x is dropped and a default b is added. Since only non-default values are
    /// saved, this last pass restores the omitted ones.
    /// </summary>
    private void RebuildPropertyValues()
    {
        foreach (var item in PropertyValues)
        {
            var property = Properties.FirstOrDefault(x => x.Name == item.PropertyName);

            if (property != null)
            {
                item.Property = property;
            }
        }

        foreach (var item in PropertyValues.Where(item => item.Property == null).ToList())
        {
            PropertyValues.Remove(item);
        }

        // When every property already has a value the counts are equal and the pass that adds
        // defaults is skipped.
        if (PropertyValues.Count < Properties.Count)
        {
            foreach (var prop in Properties.Where(prop => !PropertyValues.Any(spv => spv.Property == prop)))
            {
                PropertyValues.Add(BuildDefalultStepPropertyValue(prop));
            }
        }

    }

    /// <summary>
    /// With ParametersOptions non-empty and nothing selected, the first option (0) is chosen; with
    /// ParametersOptions null or empty, any selection is cleared. Example: a saved id of 1 is kept
    /// when ParametersOptions has entries and cleared when it is empty.
    /// </summary>
    private void RebuildOptions()
    {
        if (SelectedOptionId == null)
        {
            if (ParametersOptions?.Count > 0)
            {
                SelectedOptionId = 0;
            }
        }

        if (SelectedOptionId != null)
        {
            if (ParametersOptions == null || ParametersOptions.Count == 0)
            {
                SelectedOptionId = null;
            }
        }
    }

    /// <summary>
    /// Attaches the per-value handlers to every current value. It is needed after loading, where
    /// the Add handler is attached only after the rebuild.
    /// </summary>
    private void SubscribeToPropertyValues()
    {
        foreach (var item in PropertyValues)
        {
            item.PropertyChanged += OnPropertyValue_Changed;
            item.OnValueExpressionChange += Item_OnValueExpressionChange;
            SubscribeToCollectionChanges(item, true);
        }
    }

    /// <summary>
    /// Detaches what SubscribeToPropertyValues or the Add handler attached; called from Dispose.
    /// </summary>
    private void UnsubscribeToPropertyValues()
    {
        foreach (var item in PropertyValues)
        {
            item.PropertyChanged -= OnPropertyValue_Changed;
            item.OnValueExpressionChange -= Item_OnValueExpressionChange;
            SubscribeToCollectionChanges(item, false);
        }
    }

    /// <summary>
    /// Keeps at most one collection subscription per value. An earlier source for spv is detached
    /// and forgotten first, and a new one is hooked only if subscribe is true and Value is a
    /// notifying collection. Example: Value changing from list L1 to list L2 drops L1 and hooks L2;
    /// changing to a plain value only drops L1.
    /// </summary>
    private void SubscribeToCollectionChanges(StepPropertyValue spv, bool subscribe)
    {
        void CollectionChangedHandler(object sender, NotifyCollectionChangedEventArgs e) => RaisePropertyChanged("Representation");
        if (_collectionEvents.TryGetValue(spv, out var oldSource))
        {
            oldSource.CollectionChanged -= CollectionChangedHandler;
            _collectionEvents.Remove(spv);
        }

        if (subscribe)
        {
            if (spv.Value is INotifyCollectionChanged newSource)
            {
                newSource.CollectionChanged += CollectionChangedHandler;
                _collectionEvents.Add(spv, newSource);
            }
        }
    }

    /// <summary>
    /// Only Add and Remove are handled; replaced, moved or reset items are neither wired nor
    /// unwired here.
    /// </summary>
    private void OnPropertyValues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (StepPropertyValue spv in e.NewItems)
                {
                    // Устанавливает видимость для поля, которое вставляем
                    SetPropertyValueVisibility(spv);
                    spv.PropertyChanged += OnPropertyValue_Changed;
                    spv.OnValueExpressionChange += Item_OnValueExpressionChange;
                    SubscribeToCollectionChanges(spv, true);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (StepPropertyValue spv in e.OldItems)
                {
                    SetPropertyValueVisibility(spv);
                    spv.PropertyChanged -= OnPropertyValue_Changed;
                    spv.OnValueExpressionChange -= Item_OnValueExpressionChange;
                    SubscribeToCollectionChanges(spv, false);
                }
                break;
        }
    }

    /// <summary>
    /// Relays a value's changes to this step: an error change refreshes HaveErrors, ErrorString and
    /// the ancestors' nested-error flag; a warning change refreshes the warning texts; a Value
    /// change re-points the collection subscription.
    /// </summary>
    private void OnPropertyValue_Changed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        var item = sender as StepPropertyValue;
        if (item != null)
        {
            switch (e.PropertyName)
            {
                case "HaveErrors":
                    RaisePropertyChanged("HaveErrors");
                    NotifyParentsIsAnyNestedChildHasError();
                    RaisePropertyChanged("ErrorString");
                    break;
                case "HasWarnings":
                    RaisePropertyChanged("HasWarnings");
                    RaisePropertyChanged("WarningString");
                    break;
                case "Value":
                    SubscribeToCollectionChanges(item, true);
                    break;
            }

            // Any change on a value whose Property selects a go-to target refreshes GoToTargetId,
            // whatever the property name was. This line reads item.Property, so the value must
            // have one.
            if (item.Property.IsGoToTargetSelector)
            {
                RecalculateGoToTargetId();
            }
        }
    }

    /// <summary>
    /// Turns a value's change into a PropertyValueChangeEventArgs sent to the root. The old state
    /// comes from the value's event, and the new state is read from the value at handling time.
    /// </summary>
    private void Item_OnValueExpressionChange(object sender, StepPropertyValueEventArgs e)
    {
        RaisePropertyChanged("Representation");

        var args = new PropertyValueChangeEventArgs
        {
            Step = this,
            StepPropertyValue = e.StepPropertyValue,
            OldValue = e.OldValue,
            OldExpression = e.OldExpression,
            OldXPathSettings = e.OldXPathSettings,
            NewValue = e.StepPropertyValue.Value,
            NewExpression = e.StepPropertyValue.Expression,
            NewXPathSettings = e.StepPropertyValue.XPathSettings,
            IsGlobalEvent = e.GlobalEvent
        };

        RaiseRootStepManipulationEvent(this, args);
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        // Инициализация, которая не сериализуется
        _collectionEvents = new Dictionary<StepPropertyValue, INotifyCollectionChanged>();
        // Assigning a new collection replaces the one created by the field initializer, so the
        // CollectionChanged handler is attached to it last, after SubscribeToPropertyValues:
        // values the rebuild adds are then subscribed once, not also by the Add handler.
        PropertyValues = new ObservableCollection<StepPropertyValue>(SerializingValues);
        // Attached to the deserialized Childs list so child changes refresh the nested flags, as
        // the constructor does for new steps.
        Childs.CollectionChanged += HandleChildCollectionChanged;
        // The expansion state is not saved, so every loaded step opens expanded.
        IsExpanded = true;

        // Runs first so the selected option is final before visibility is computed. Defaults added
        // by the rebuild get no Add-handler visibility, so ResetPropertyValueVisibility covers all
        // values afterwards.
        RebuildOptions();
        RebuildPropertyValues();
        ResetPropertyValueVisibility();
        SubscribeToPropertyValues();
        PropertyValues.CollectionChanged += OnPropertyValues_CollectionChanged;
    }

    [OnSerializing]
    private void OnSerializing(StreamingContext context)
    {
        // Only values that differ from their default are written; RebuildPropertyValues recreates
        // the rest after loading.
        SerializingValues = new List<StepPropertyValue>(PropertyValues.Where(x => !x.IsDefaultValue));
    }

    [OnSerialized]
    private void OnSerialized(StreamingContext context)
    {
        // Высвобождаем занятые ресурсы
        SerializingValues = new List<StepPropertyValue>();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Detaches the value, value-collection and child-list handlers of this step only; children are
    /// neither disposed nor detached, and the parent link is kept.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            UnsubscribeToPropertyValues();

            if (PropertyValues != null)
                PropertyValues.CollectionChanged -= OnPropertyValues_CollectionChanged;
            Childs.CollectionChanged -= HandleChildCollectionChanged;
        }

        _disposed = true;
    }

    #endregion

    /// <summary>
    /// Lets other code ask bindings to read Representation again after changes this class does not
    /// see.
    /// </summary>
    public void RaiseRepresentationChanged()
    {
        RaisePropertyChanged("Representation");
    }

    #region Flowchart

    /// <summary>
    /// Position and size are stored as four separate nullable floats, each serialized, and stay
    /// null until the step is placed or sized on the flowchart.
    /// </summary>
    [DataMember]
    private float? _flowchartX;

    [DataMember]
    private float? _flowchartY;

    [DataMember]
    private float? _flowchartWidth;

    [DataMember]
    private float? _flowchartHeight;

    /// <summary>
    ///     Положение шага на блок-схеме (null, пока шаг там не размещён).
    /// </summary>
    public System.Numerics.Vector2? PositionOnFlowchart =>
        _flowchartX.HasValue && _flowchartY.HasValue ? new System.Numerics.Vector2(_flowchartX.Value, _flowchartY.Value) : null;

    public float? WidthOnFlowchart => _flowchartWidth;

    public float? HeightOnFlowchart => _flowchartHeight;

    /// <summary>
    /// Stores the position; with notifyScript the change is raised at the root (undo). Returns
    /// false when the position is unchanged.
    /// </summary>
    public bool SetFlowchartStepPosition(System.Numerics.Vector2? position, bool notifyScript)
    {
        // The position is compared as a nullable vector, so a repeated value returns false and
        // raises nothing. A null position clears both coordinates.
        var oldPosition = PositionOnFlowchart;
        if (oldPosition == position)
        {
            return false;
        }

        _flowchartX = position?.X;
        _flowchartY = position?.Y;
        RaisePropertyChanged(nameof(PositionOnFlowchart));

        if (notifyScript)
        {
            // The event carries the old and new positions, so the change can be reversed at the
            // root.
            RaiseRootStepManipulationEvent(this, new FlowchartStepPositionChangedEventArgs(this, oldPosition, position));
        }

        return true;
    }

    public void SetFlowchartStepSize(float width, float height, bool notifyScript)
    {
        var oldWidth = _flowchartWidth;
        var oldHeight = _flowchartHeight;
        // A size that was never set is null and never equals the given floats, so the first call
        // always stores it. Example: old null and null with 100 and 40 stores the size and, with
        // notifyScript, raises an event with old nulls and new 100 and 40.
        if (oldWidth == width && oldHeight == height)
        {
            return;
        }

        _flowchartWidth = width;
        _flowchartHeight = height;
        RaisePropertyChanged(nameof(WidthOnFlowchart));
        RaisePropertyChanged(nameof(HeightOnFlowchart));

        if (notifyScript)
        {
            RaiseRootStepManipulationEvent(this, new FlowchartStepSizeChangedEventArgs(this, oldWidth, oldHeight, width, height));
        }
    }

    public void RaiseFlowchartStepsDragged(IEnumerable<FlowchartStepDragData> stepsDragData)
    {
        // Only forwards the drag data to the root; no stored position is changed here.
        RaiseRootStepManipulationEvent(this, new FlowchartStepsDragEventArgs(stepsDragData));
    }

    /// <summary>
    /// Sends the caller's arguments to the root unchanged, with this step as sender.
    /// </summary>
    public void RaiseComplexStepManipulationEvent(ComplexStepManipulationEventArgs args)
    {
        RaiseRootStepManipulationEvent(this, args);
    }

    #endregion
}
