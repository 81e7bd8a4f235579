using System.IO.Abstractions;

namespace VALVINOR;

using System;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using VALVINOR.Enums;
using VALVINOR.Logic;
using VALVINOR.Logic.Params;
using VALVINOR.Properties;
using System.Collections.ObjectModel;
using System.Linq;
using VALVINOR.BaseActivities.Enums;

/// <summary>
/// Fluent builder for a script: each With/step method appends to the root container or edits its
/// last child, and Build hands over the collected logic, parameters and variables and then resets.
/// </summary>
public class ScriptBuilder
{
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// The parameterless constructor uses the real file system; tests can pass an abstraction
    /// through the internal constructor.
    /// </summary>
    public ScriptBuilder() : this(new FileSystem())
    {
    }

    /// <summary>
    /// Объект логики, к которому обращается сборщик.
    /// </summary>
    private AbstractStep _logic = StepFactory.Create(typeof(Container));

    /// <summary>
    /// Входные параметры скрипта.
    /// </summary>
    private ObservableCollection<Parameter> _params;

    /// <summary>
    /// Внутренние переменные скрипта.
    /// </summary>
    private ObservableCollection<Variable> _variables;

    /// <summary>
    /// Создает объект класса <see cref="ScriptBuilder"/>.
    /// </summary>
    internal ScriptBuilder(IFileSystem fileSystem)
    {
        ArgumentNullException.ThrowIfNull(fileSystem, nameof(fileSystem));
        _fileSystem = fileSystem;
            
        // Clear recreates the root container and empty parameter and variable collections, so a
        // new builder never starts with null collections.
        Clear();
    }

    /// <summary>
    /// Метод устанавливает свойство <see cref="ExecutableStep.EnableStatus"/> для текущего шага на указанное значение.
    /// </summary>
    /// <param name="isEnabled">Значение, указывающее, включен ли шаг.</param>
    /// <returns>Свойство <see cref="ScriptBuilder"/>.</returns>
    public ScriptBuilder SetEnabled(bool isEnabled)
    {
        // The current step is always the last top-level child of the root container, so these
        // setters affect only the most recently added step.
        var currentStep = getCurrentStep();
        if (currentStep == null)
            throw new Exception("Нет текущего редактируемого элемента в builder'е.");

        // Steps that are not ExecutableStep, such as comments, are silently left unchanged rather
        // than rejected.
        if (currentStep is ExecutableStep executableStep)
            executableStep.EnableStatus = isEnabled;

        return this;
    }

    /// <summary>
    /// Метод устанавливает свойство <see cref="ExecutableStep.ExceptionHandlingMode"/> для текущего шага на указанное значение.
    /// </summary>
    /// <param name="mode">Метод обработки исключений.</param>
    /// <returns>Свойство <see cref="ScriptBuilder"/>.</returns>
    public ScriptBuilder SetExceptionHandlingMode(ExceptionHandlingMode mode)
    {
        var currentStep = getCurrentStep();
        if (currentStep == null)
            throw new Exception("Нет текущего редактируемого элемента в builder'е.");

        if (currentStep is ExecutableStep executableStep)
            executableStep.ExceptionHandlingMode = mode;
            
        return this;
    }

    #region Params
    /// <summary>
    /// Метод добавляет входной параметр скрипту.
    /// </summary>
    /// <typeparam name="T">Тип параметра должен совпадать с типом значения.</typeparam>
    /// <param name="paramName">Имя параметра.</param>
    /// <param name="val">Значение параметра.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/></returns>
    public ScriptBuilder WithScriptParameter<T>(string paramName, T val)
    {
        // The generic overload stores the value itself, while the Type/object overloads store
        // value.ToString() as a default expression, so the two forms are not interchangeable.
        _params.Add(new Parameter { Name = paramName, Type = typeof(T), Value = val });
        return this;
    }

    /// <summary>
    /// Метод добавляет входной параметр скрипту.
    /// </summary>
    /// <param name="paramName">Имя параметра.</param>
    /// <param name="type">Тип параметра.</param>
    /// <param name="value">Значение параметра.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/></returns>
    public ScriptBuilder WithScriptParameter(string paramName, Type type, object value)
    {
        // A null value throws NullReferenceException here; use the overload without a value to
        // declare a parameter with no default.
        _params.Add(new Parameter { Name = paramName, Type = type, DefaultValueExpression = value.ToString() });
        return this;
    }

    /// <summary>
    /// Метод добавляет входной параметр скрипту без значения.
    /// </summary>
    /// <param name="paramName">Имя параметра.</param>
    /// <param name="type">Тип параметра.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/></returns>
    public ScriptBuilder WithScriptParameter(string paramName, Type type)
    {
        _params.Add(new Parameter { Name = paramName, Type = type });
        return this;
    }

    /// <summary>
    /// Метод добавляет входной параметр скрипту.
    /// </summary>
    /// <typeparam name="T">Тип параметра должен совпадать с типом значения.</typeparam>
    /// <param name="paramName">Имя параметра.</param>
    /// <param name="expression">Значение параметра.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/></returns>
    public ScriptBuilder WithScriptParameterExpression<T>(string paramName, string expression)
    {
        _params.Add(new Parameter { Name = paramName, Type = typeof(T), DefaultValueExpression = expression});
        return this;
    }

    /// <summary>
    /// Метод добавляет входной параметр скрипту.
    /// </summary>
    /// <param name="paramName">Имя параметра.</param>
    /// <param name="type">Тип параметра.</param>
    /// <param name="expression">Выражения для вычисления значения параметра.</param>
    public ScriptBuilder WithScriptParameterExpression(string paramName, Type type, string expression)
    {
        _params.Add(new Parameter {Name = paramName, Type = type, DefaultValueExpression = expression});
        return this;
    }

    /// <summary>
    /// Метод добавляет внутренний параметр скрипту.
    /// </summary>
    /// <typeparam name="T">Тип параметра должен совпадать с типом значения.</typeparam>
    /// <param name="variableName">Имя параметра.</param>
    /// <param name="val">Значение параметра.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/></returns>
    public ScriptBuilder WithScriptVariables<T>(string variableName, T val)
    {
        _variables.Add(new Variable {Name = variableName, Type = typeof(T), Value = val});
        return this;
    }

    /// <summary>
    /// Метод добавляет внутренний параметр скрипту.
    /// </summary>
    /// <param name="variableName">Имя параметра.</param>
    /// <param name="type">Тип параметра соответствующий типу значения.</param>
    /// <param name="value">Значение параметра.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/></returns>
    public ScriptBuilder WithScriptVariables(string variableName, Type type, object value)
    {
        // As with parameters, the value becomes an expression string via ToString, and a null
        // value throws.
        _variables.Add(new Variable  {Name = variableName, Type = type, DefaultValueExpression = value.ToString()});
        return this;
    }

    /// <summary>
    /// Метод добавляет внутренний параметр скрипту без значения.
    /// </summary>
    /// <param name="variableName">Имя параметра.</param>
    /// <param name="type">Тип параметра.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/></returns>
    public ScriptBuilder WithScriptVariables(string variableName, Type type)
    {
        _variables.Add(new Variable  {Name = variableName, Type = type});
        return this;
    }

    /// <summary>
    /// Метод добавляет внутренний параметр скрипту.
    /// </summary>
    /// <typeparam name="T">Тип параметра должен совпадать с типом значения.</typeparam>
    /// <param name="variableName">Имя параметра.</param>
    /// <param name="expression">Значение параметра.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/></returns>
    public ScriptBuilder WithScriptVariablesExpression<T>(string variableName, string expression)
    {
        _variables.Add(new Variable {Name = variableName, Type = typeof(T), DefaultValueExpression = expression });
        return this;
    }

    /// <summary>
    /// Метод добавляет внутренний параметр скрипту.
    /// </summary>
    /// <param name="variableName">Имя параметра.</param>
    /// <param name="type">Тип параметра.</param>
    /// <param name="expression">Выражения для вычисления значения параметра.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/></returns>
    public ScriptBuilder WithScriptVariablesExpression(string variableName, Type type, string expression)
    {
        _variables.Add(new Variable {Name = variableName, Type = type, DefaultValueExpression = expression});
        return this;
    }
    #endregion

    #region Steps
    /// <summary>
    /// Appends a new step at the top level of this builder; that step becomes the current step for
    /// every following call until another step is added.
    /// </summary>
    public ScriptBuilder WithStep<T>() where T : Activity
    {
        _logic.Add(StepFactory.Create(typeof(T)));
        return this;
    }

    /// <summary>
    /// Метод добавляет имя активности текущего шага.
    /// </summary>
    /// <param name="name">Имя активности.</param>
    public ScriptBuilder SetName(string name)
    {
        // Steps of other kinds are ignored without error, and with no current step the call does
        // nothing.
        var currentStep = getCurrentStep();
        switch (currentStep)
        {
            case ExecutableStep es:
                es.Text = name;
                break;
            case CommentStep cs:
                cs.Text = name;
                break;
        }

        return this;
    }

    /// <summary>
    /// Метод добавляет в дочерние ветки текущего элемента ветку с дочерними активностями. 
    /// </summary>
    /// <param name="act">Делегат с логикой формирующей ветку.</param>
    public ScriptBuilder Do(Action<ScriptBuilder> act)
    {
        var currentStep = getCurrentStep();
        if (currentStep == null) throw new Exception("Нет текущего редактируемого элемента в builder'е.");
        // A step that cannot have children is still accepted if it already has some, because such
        // steps hold fixed branches that receive the nested steps.
        if (currentStep.CanHasChilds == false && currentStep.Childs.Count == 0)
            throw new Exception("Текущий Step не может иметь дочерние элементы.");

        // Nested steps are built by a separate builder on the same file system, and only its
        // top-level children are moved over, not its root container or its parameters and
        // variables.
        var scriptBuilder = new ScriptBuilder(_fileSystem);            //создаем объект сборщика, который будет отвечать за формирование дочерних элементов.
        act(scriptBuilder);             //в делегате формируется ветка.

        // If, TryCatch and TryFix keep their main body in the first branch, so the children go
        // into Childs[0] instead of beside the existing branches.
        if (currentStep is ExecutableStep && 
            ((currentStep as ExecutableStep)?.ActivityType == typeof(If) ||
            (currentStep as ExecutableStep)?.ActivityType == typeof(TryCatch) ||
            (currentStep as ExecutableStep)?.ActivityType == typeof(TryFix)))
            currentStep.Childs[0].Add(scriptBuilder._logic.Childs.ToArray());
        else
            currentStep.Add(scriptBuilder._logic.Childs.ToArray());     //добавляем в текущую активность ветки из другого сборщика.

        return this;
    }

    /// <summary>
    /// Метод устанавливает атрибут активности.
    /// </summary>
    /// <param name="propertyName">Имя свойства.</param>
    /// <param name="value">Значение свойства.</param>
    public ScriptBuilder WithPropertyValue(string propertyName, object value)
    {
        var currentStep = getCurrentStep();
        if (currentStep == null) throw new Exception("Нет текущего редактируемого элемента в builder'е.");

        // TryCatch properties are set on its second branch rather than on the TryCatch step
        // itself; this assumes that branch exists.
        if ((currentStep as ExecutableStep)?.ActivityType == typeof(TryCatch))
            currentStep = currentStep.Childs[1];

        currentStep.SetPropertyValue(propertyName, value);
        return this;
    }

    /// <summary>
    /// Метод устанавливает атрибут активности (выражение).
    /// </summary>
    /// <param name="propertyName">Имя свойства</param>
    /// <param name="expression">Значение выражения.</param>
    public ScriptBuilder WithPropertyExpression(string propertyName, string expression)
    {
        var currentStep = getCurrentStep();
        if (currentStep == null) throw new Exception("Нет текущего редактируемого элемента в builder'е.");

        // Same redirection as for values: TryCatch expressions go to its second branch.
        if ((currentStep as ExecutableStep)?.ActivityType == typeof(TryCatch))
            currentStep = currentStep.Childs[1];

        currentStep.SetPropertyExpression(propertyName, expression);
        return this;
    }

    /// <summary>
    /// Метод установливает опцию выполнения.
    /// </summary>
    /// <param name="optionId">Id опции выполнения.</param>
    public ScriptBuilder WithOption(int optionId)
    {
        var currentStep = getCurrentStep();
        if (currentStep == null) throw new Exception("Нет текущего редактируемого элемента в builder'е.");

        currentStep.SetOption(optionId);
        return this;
    }

    /// <summary>
    /// Метод установливает точку остановы на текущую активность в установочном скрипте.
    /// </summary>
    public ScriptBuilder WithBreakpoint()
    {
        var currentStep = getCurrentStep();
        if (currentStep == null) throw new Exception("Нет текущего редактируемого элемента в builder'е.");

        // Throws when the step type does not allow breakpoints rather than ignoring the request.
        if (!currentStep.CanHaveBreakPoint)
            throw new InvalidOperationException();

        currentStep.HaveBreakPoint = true;
        return this;
    }
    #endregion

    #region Loops

    /// <summary>
    /// Метод добавляет в логику скрипта активность While и его условие.
    /// </summary>
    /// <param name="condition">Условие цикла.</param>
    public ScriptBuilder While(object condition)
    {
        this.WithStep<LoopWhile>();
        // A string is treated as an expression to evaluate; any other object is stored as a
        // literal value.
        if (condition is string)
            WithPropertyExpression(nameof(LoopWhile.Condition), condition as string);
        else
            WithPropertyValue(nameof(LoopWhile.Condition), condition);


        return this;
    }

    /// <summary>
    /// Метод добавляет в логику скрипта активность For Each и его коллекцию элементов.
    /// </summary>
    /// <param name="iterator">Итератор.</param>
    /// <param name="collection">Коллекция.</param>
    public ScriptBuilder ForEach(string iterator, object collection)
    {
        this.WithStep<LoopForEach>();

        // The iterator is always an expression, since it names the loop variable.
        WithPropertyExpression(nameof(LoopForEach.Iterator), iterator);
        if (collection is string)
            WithPropertyExpression(nameof(LoopForEach.Collection), collection as string);
        else
            WithPropertyValue(nameof(LoopForEach.Collection), collection);

        return this;
    }

    /// <summary>
    /// Метод добавляет в логику скрипта активность For и его границы.
    /// </summary>
    /// <param name="from">Начальное значение.</param>
    /// <param name="to">Конечное значение.</param>
    public ScriptBuilder For(object from, object to)
    {
        this.WithStep<LoopFor>();

        // Only int literals or string expressions are accepted for the bounds; for example For(1,
        // "n") sets From to the value 1 and To to the expression n.
        switch (@from)
        {
            case int v:
                WithPropertyValue(nameof(LoopFor.From), v);
                break;
            case string:
                WithPropertyExpression(nameof(LoopFor.From), @from as string);
                break;
            default:
                throw new ArgumentException($"{nameof(@from)} должен быть либо типом {typeof(int)}, либо типом {typeof(string)}.", nameof(@from));
        }

        switch (to)
        {
            case int v:
                WithPropertyValue(nameof(LoopFor.To), v);
                break;
            case string:
                WithPropertyExpression(nameof(LoopFor.To), to as string);
                break;
            default:
                throw new ArgumentException($"{nameof(to)} должен быть либо типом {typeof(int)}, либо типом {typeof(string)}.", nameof(to));
        }

        return this;
    }
    #endregion

    #region If
    /// <summary>
    /// Метод добавляет в логику скрипта активность If и его условие.
    /// </summary>
    /// <param name="condition">Условие.</param>
    public ScriptBuilder If(object condition)
    {
        this.WithStep<global::VALVINOR.Core.Base.If>();

        if (condition is string)
            WithPropertyExpression(nameof(global::VALVINOR.Core.Base.If.Condition), condition as string);
        else
            WithPropertyValue(nameof(global::VALVINOR.Core.Base.If.Condition), condition);

        return this;
    }

    /// <summary>
    /// Метод добавляет в логику скрипта активность ElseIf и его условие.
    /// </summary>
    /// <param name="condition">Условие.</param>
    /// <param name="act">Делегат с логикой дочерних активностей активности ElseIf.</param>
    public ScriptBuilder ElseIfDo(object condition, Action<ScriptBuilder> act)
    {
        var currentStep = getCurrentStep();
        if (currentStep == null) throw new Exception("Нет текущего редактируемого элемента в builder'е.");

        // The activity type is checked through es.Activity here, whereas other branch methods
        // compare ActivityType.
        if (currentStep is ExecutableStep es && es.Activity is global::VALVINOR.Core.Base.If)
        {
            var elseIfStep = StepFactory.Create(typeof(ElseIf));
            // Unlike If, ElseIf accepts only bool or string; any other condition type is rejected
            // before the step is inserted.
            switch (condition)
            {
                case bool v:
                    elseIfStep.SetPropertyValue(nameof(global::VALVINOR.Core.Base.If.Condition), v);
                    break;
                case string v:
                    elseIfStep.SetPropertyExpression(nameof(global::VALVINOR.Core.Base.If.Condition), v);
                    break;
                default:
                    throw new ArgumentException("Условие должно быть либо типа bool, либо типа string.", nameof(condition));
            }

            if (act != null)
            {
                var scriptBuilder = new ScriptBuilder(_fileSystem);
                act(scriptBuilder);
                elseIfStep.Add(scriptBuilder._logic.Childs.ToArray());
            }

            // Inserting before the last child keeps the else branch at the end, so several
            // ElseIfDo calls keep their call order ahead of it.
            currentStep.Insert(currentStep.Childs.Count - 1, elseIfStep);

            return this;
        }

        throw new Exception("Ветку else-if можно установить только для шага If.");
    }
    #endregion

    #region Switch
    /// <summary>
    /// Метод добавляет в логику скрипта активность Switch и его условие.
    /// </summary>
    /// <param name="expression">Выражение.</param>
    public ScriptBuilder Switch(object expression)
    {
        this.WithStep<global::VALVINOR.Core.Base.Switch>();
        string propertyName = nameof(global::VALVINOR.Core.Base.Switch.Expression);
        // The switch expression is always stored as a value, even when a string is given.
        WithPropertyValue(propertyName, expression);

        return this;
    }

    /// <summary>
    /// Метод добавляет в логику скрипта активность Case и его условие.
    /// </summary>
    /// <param name="constant">Константа которой должно равняться выражение.</param>
    /// <param name="caseOperator">Оператор сравнения.</param>
    /// <param name="act">Делегат с логикой.</param>
    public ScriptBuilder Case(object constant, CaseOperator caseOperator, Action<ScriptBuilder> act)
    {
        var currentStep = getCurrentStep() ?? throw new Exception(LocalizedStrings.ScriptBuilder_Case_NoItemError);

        if (currentStep is ExecutableStep es && es.Activity is global::VALVINOR.Core.Base.Switch)
        {
            var caseStep = StepFactory.Create(typeof(global::VALVINOR.Core.Base.Case));
            string valuePropName = nameof(global::VALVINOR.Core.Base.Case.Value);
            string operatorPropName = nameof(global::VALVINOR.Core.Base.Case.Operator);
            caseStep.SetPropertyValue(valuePropName, constant); 
            caseStep.SetPropertyValue(operatorPropName, caseOperator);

            if (act != null)
            {
                var scriptBuilder = new ScriptBuilder(_fileSystem);
                act(scriptBuilder);
                caseStep.Add(scriptBuilder._logic.Childs.ToArray());
            }

            // Cases go in front of the last child, which stays reserved for the default branch
            // used by DefaultCase.
            currentStep.Insert(currentStep.Childs.Count - 1, caseStep);

            return this;
        }

        throw new Exception(LocalizedStrings.ScriptBuilder_Case_OnlyForSwitchError);
    }

    /// <summary>
    /// Метод добавляет в логику скрипта активность Default.
    /// </summary>
    /// <param name="act">Делегат с логикой.</param>
    public ScriptBuilder DefaultCase(Action<ScriptBuilder> act)
    {
        var currentStep = getCurrentStep();
        if (currentStep == null) throw new Exception(LocalizedStrings.ScriptBuilder_DefaultCase_NoItemError);
        // This compares against the Switch type as resolved in this file, while Switch() adds
        // BR.Core.Base.Switch.
        if ((currentStep as ExecutableStep)?.ActivityType != typeof(Switch)) throw new Exception(LocalizedStrings.ScriptBuilder_DefaultCase_OnlyForSwitchError);

        var scriptBuilder = new ScriptBuilder(_fileSystem);
        act(scriptBuilder);
        // The last branch of a Switch is its default branch.
        currentStep.Childs.Last().Add(scriptBuilder._logic.Childs.ToArray());

        return this;
    }
    #endregion

    #region Managers
    /// <summary>
    /// Метод добавляет дочерний шаг в ветку менеджера.
    /// </summary>
    /// <param name="act">Делегат с логикой.</param>
    public ScriptBuilder OnManagerBranch<T>(Action<ScriptBuilder> act) where T : Activity
    {
        var currentStep = getCurrentStep() 
                          ?? throw new NullReferenceException("Нет текущего редактируемого элемента в builder'е.");

        if (currentStep is ExecutableStep executableStep && executableStep.IsManager)
        {
            // Only the first branch whose activity is of type T receives the steps.
            var findedStep = executableStep.Childs
                .OfType<ExecutableStep>()
                .FirstOrDefault(ex => ex.Activity is T);

            if (findedStep is null)
                throw new InvalidOperationException($"Данный менеджер не имеет ветки с активностью типа {typeof(T)}.");

            var scriptBuilder = new ScriptBuilder(_fileSystem);
            act(scriptBuilder);

            findedStep.Add(scriptBuilder._logic.Childs.ToArray());

            return this;
        }

        throw new InvalidOperationException("Данная операция доступна, когда активность текущего шага помечена атрибутом IsManager.");
    }
    #endregion

    #region If-else extend
    /// <summary>
    /// Метод ставит шаг Else к текущему шагу.
    /// </summary>
    /// <param name="act">Делегат с логикой ветки.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/>.</returns>
    public ScriptBuilder ElseDo(Action<ScriptBuilder> act)
    {
        var currentStep = getCurrentStep();
        if (currentStep == null) throw new Exception("Нет текущего редактируемого элемента в builder'е.");
        if ((currentStep as ExecutableStep)?.ActivityType != typeof(global::VALVINOR.Core.Base.If)) throw new Exception("Ветку else можно установить только для шага If.");

        var scriptBuilder = new ScriptBuilder(_fileSystem);
        act(scriptBuilder);
        // The last branch of an If is the else branch, after any ElseIf branches inserted before
        // it.
        currentStep.Childs.Last().Add(scriptBuilder._logic.Childs.ToArray());

        return this;
    }
    #endregion

    #region Try Catch

    /// <summary>
    /// Логика выполнения активностей с обработкой исключений формата "Try - Catch".
    /// </summary>
    public ScriptBuilder Try()
    {
        this.WithStep<TryCatch>();

        return this;
    }

    /// <summary>
    /// Логика выполнения активностей с обработкой исключений формата "Try - Fix".
    /// </summary>
    public ScriptBuilder TryFix()
    {
        this.WithStep<TryFix>();

        return this;
    }

    /// <summary>
    /// Метод ставит шаг Catch к текущему шагу.
    /// </summary>
    /// <param name="act">Делегат с логикой ветки.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/>.</returns>
    public ScriptBuilder CatchDo(Action<ScriptBuilder> act)
    {
        var currentStep = getCurrentStep();
        if (currentStep == null) throw new Exception("Нет текущего редактируемого элемента в builder'е.");
        if ((currentStep as ExecutableStep)?.ActivityType != typeof(TryCatch)) throw new Exception("Ветку catch можно установить только для шага TryCatch.");

        var scriptBuilder = new ScriptBuilder(_fileSystem);
        act(scriptBuilder);
        // For TryCatch the catch branch is second to last and the finally branch is last.
        currentStep.Childs[currentStep.Childs.Count - 2].Add(scriptBuilder._logic.Childs.ToArray());

        return this;
    }

    /// <summary>
    /// Метод ставит шаг Finally к текущему шагу.
    /// </summary>
    /// <param name="act">Делегат с логикой ветки.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/>.</returns>
    public ScriptBuilder FinallyDo(Action<ScriptBuilder> act)
    {
        var currentStep = getCurrentStep();
        if (currentStep == null) throw new Exception("Нет текущего редактируемого элемента в builder'е.");
        if ((currentStep as ExecutableStep)?.ActivityType != typeof(TryCatch)) throw new Exception("Ветку catch можно установить только для шага TryCatch.");

        var scriptBuilder = new ScriptBuilder(_fileSystem);
        act(scriptBuilder);
        currentStep.Childs[currentStep.Childs.Count - 1].Add(scriptBuilder._logic.Childs.ToArray());
            
        return this;
    }

    /// <summary>
    /// Метод ставит шаг Fix к текущему шагу.
    /// </summary>
    /// <param name="act">Делегат с логикой ветки.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/>.</returns>
    public ScriptBuilder FixDo(Action<ScriptBuilder> act)
    {
        var currentStep = getCurrentStep();
        if (currentStep == null) throw new Exception("Нет текущего редактируемого элемента в builder'е.");
        if ((currentStep as ExecutableStep)?.ActivityType != typeof(TryFix)) throw new Exception("Ветку Fix можно установить только для шага TryFix.");

        var scriptBuilder = new ScriptBuilder(_fileSystem);
        act(scriptBuilder);
        // The last branch of TryFix holds the fix steps.
        currentStep.Childs.Last().Add(scriptBuilder._logic.Childs.ToArray());

        return this;
    }
    #endregion

    #region Программное ожидание
    /// <summary>
    /// Программное ожидание.
    /// </summary>
    /// <param name="seconds">Количество секунд.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/>.</returns>
    public ScriptBuilder Sleep(int seconds)
    {
        this.WithStep<Sleep>();
        WithPropertyValue(nameof(global::VALVINOR.Core.Base.Sleep.Count), seconds);
        return this;
    } 
    #endregion

    #region Container
    /// <summary>
    /// Метод ставит шаг Контейнер.
    /// </summary>
    /// <param name="act">Делегат с логикой ветки.</param>
    /// <returns>Объект класса <see cref="ScriptBuilder"/>.</returns>
    public ScriptBuilder Container(Action<ScriptBuilder> act) =>
        this
            .WithStep<Container>()
            .Do(act);

    internal ScriptBuilder WithParallelScriptContainer(
        Action<ScriptBuilder> innerBuilder)
    {
        return this.WithParallelScriptContainer(null, innerBuilder);
    }

    internal ScriptBuilder WithParallelScriptContainer(
        string? resultVariableName,
        Action<ScriptBuilder> innerBuilder)
    {
        this
            .WithStep<ExecuteScriptsInParallelActivity>();

        // Without a result variable name the snapshots property is left unset; the name is trimmed
        // before it is used as an expression.
        if (!string.IsNullOrWhiteSpace(resultVariableName))
            this
                .WithPropertyExpression(
                    nameof(ExecuteScriptsInParallelActivity.Snapshots),
                    $"{resultVariableName.Trim()}");

        return
            this.Do(innerBuilder);
    }

    internal ScriptBuilder WithParallelUntilAnyIsCompletedScriptContainer(
        Action<ScriptBuilder> innerBuilder)
    {
        this
            .WithStep<ExecuteScriptsInParallelUntilAnyIsCompletedActivity>();

        return
            this.Do(innerBuilder);
    }
    #endregion

    #region Utilites
    /// <summary>
    /// Метод сбрасывает состояние объекта сборщика на начальное.
    /// </summary>
    /// <returns>Объект типа <see cref="ScriptBuilder"/>.</returns>
    public ScriptBuilder Clear()
    {
        // Steps are replaced rather than cleared, so a script already returned by Build keeps its
        // own objects.
        _logic = StepFactory.Create(typeof(Container));
        _params = new ObservableCollection<Parameter>();
        _variables = new ObservableCollection<Variable>();

        return this;
    }

    /// <summary>
    /// Метод формирует и создает объект скрипта и сбрасывает состояние объекта сборщика на начальное.
    /// </summary>
    /// <returns>Объект типа <see cref="Script"/>.</returns>
    public Script Build()
    {
        // The name gets a random number from 0 to 19, so names of built scripts may repeat.
        var result = new Script(_fileSystem)
        {
            Name = "Script " + new Random().Next(20),
            Logic = _logic,
            Params = _params,
            Variables = _variables
        };

        // Resetting after building lets the same builder be reused without sharing state with the
        // returned script.
        Clear();
        return result;
    }

    /// <summary>
    /// Метод возвращает последний шаг.
    /// </summary>
    /// <returns>Объект типа <see cref="AbstractStep"/>.</returns>
    public AbstractStep? GetCurrentStep()
    {
        if (_logic.Childs.Count == 0)
            return null;

        return _logic.Childs.Last();
    }

    /// <summary>
    /// Метод возвращает Id последнего шага.
    /// </summary>
    /// <returns>Объект типа <see cref="string"/>.</returns>
    public string GetCurrentStepID()
    {
        if (_logic.Childs.Count == 0)
            return "";

        return _logic.Childs.Last().Id;
    }

    /// <summary>
    /// Метод возвращает Id шага по его номеру.
    /// </summary>
    /// <returns>Объект типа <see cref="string"/>.</returns>
    public string GetIdstebByCount(int count)
    {
        // A count that is out of range, including a negative one, returns an empty string instead
        // of throwing.
        if (_logic.Childs.Count > count)
            return _logic.Childs[count].Id;

        return "";
    }

    /// <summary>
    /// Метод возвращает количество шагов.
    /// </summary>
    /// <returns>Объект типа <see cref="int"/>.</returns>
    public int GetCount()
    {
        return _logic.Childs.Count;
    }

    #endregion
    /// <summary>
    /// Метод получения Id последнего шага.
    /// </summary>
    /// <returns>Объект типа <see cref="ScriptBuilder"/>.</returns>
    internal ScriptBuilder GetCurrentStepID(out string id)
    {
        var currentStep = getCurrentStep()
                          ?? throw new InvalidOperationException("Нет текущего редактируемого элемента в builder'е.");

        id = currentStep.Id;
        return this;
    }

    /// <summary>
    /// The nested script is written to scriptPath when this is called, before the ExecuteScript
    /// step that refers to it is added.
    /// </summary>
    internal ScriptBuilder WithInnerScript(string scriptPath, Action<ScriptBuilder> build)
    {
        var scriptBuilder = new ScriptBuilder(_fileSystem);
        build(scriptBuilder);

        var script = scriptBuilder.Build();
        script.Path = scriptPath;
        script.Save();

        this
            .WithStep<ExecuteScript>()
            .WithPropertyValue(
                nameof(ExecuteScript.FilePath),
                scriptPath);

        return this;
    }

    internal ScriptBuilder WithExpressionArguments(params ArgumentItem[] arguments)
    {
        var expArgs = new ExpressionArguments(arguments);

        // The arguments go to the current step's property named "Parameters", so a step must
        // already be added.
        this.WithPropertyValue("Parameters", expArgs);

        return this;
    }

    private AbstractStep? getCurrentStep() => _logic.Childs.LastOrDefault();
}
