using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.BaseActivities;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Base;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Engine.Enums;
using VALVINOR.Enums;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using VALVINOR.Properties;
using VALVINOR.Remote;
using VALVINOR.XPath;

namespace VALVINOR.Engine
{
    internal enum FlowKind
    {
        Normal,
        Return,
        ReturnFromContainer,
        SmoothStop,
        Jump
    }

    /// <summary> How a step or a list of steps ended; Jump carries the step to go on at. </summary>
    internal readonly record struct Flow(FlowKind Kind, AbstractStep Target = null)
    {
        public static readonly Flow Normal = new Flow(FlowKind.Normal);
    }

    /// <summary>
    /// Executes one script with its own context. Called scripts (ExecuteScript, the parallel
    /// activities) get runners of their own that share the manager's log, pause and cancellation.
    /// </summary>
    internal sealed class ScriptRunner
    {
        private readonly ExecutionManager _manager;
        private readonly Script _script;
        private readonly CancellationToken _token;

        public ScriptRunner(ExecutionManager manager, Script script, CancellationToken token)
        {
            _manager = manager;
            _script = script;
            _token = token;
        }

        public Context Context { get; } = new Context();

        public FlowKind Run(IDictionary<string, object> arguments, AbstractStep startStep = null)
        {
            Declare(arguments);
            var flow = startStep == null ? RunSequence(_script.Logic.Childs, 0) : ResumeAt(startStep, null);
            if (flow.Kind == FlowKind.Jump)
            {
                throw new InvalidOperationException(flow.Target.Id);
            }

            return flow.Kind;
        }

        private void Declare(IDictionary<string, object> arguments)
        {
            var scope = string.Format(LocalizedStrings.VariableScope_ScriptName, _script.Name);
            foreach (var parameter in _script.Params)
            {
                var value = arguments != null && arguments.TryGetValue(parameter.Name, out var argument) ? argument
                    : parameter.Value ?? DefaultValue(parameter.DefaultValueExpression, parameter.Type);
                Context.Add(parameter.Name, scope, DataElementType.Simple, parameter.Type, value == null ? null : Coder.ConvertTo(value, parameter.Type));
            }

            // Variables are declared once for the whole script, whatever container they belong to.
            foreach (var variable in _script.Variables)
            {
                Context.Add(variable.Name, scope, DataElementType.Simple, variable.Type, DefaultValue(variable.DefaultValueExpression, variable.Type));
            }
        }

        private object DefaultValue(string expression, Type type)
        {
            if (!string.IsNullOrWhiteSpace(expression))
            {
                return Evaluate(expression, type);
            }

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        /// <summary>
        /// Runs <paramref name="steps"/> from <paramref name="start"/>. A jump to a step inside the
        /// list is taken here; any other jump goes up to the caller.
        /// </summary>
        private Flow RunSequence(IList<AbstractStep> steps, int start)
        {
            for (var i = start; i < steps.Count; i++)
            {
                var flow = RunStep(steps[i]);
                while (flow.Kind == FlowKind.Jump)
                {
                    var j = steps.ToList().FindIndex(s => ReferenceEquals(s, flow.Target) || s.IsAncestorOf(flow.Target));
                    if (j < 0)
                    {
                        return flow;
                    }

                    i = j;
                    flow = ReferenceEquals(steps[j], flow.Target) ? RunStep(steps[j]) : ResumeAt(flow.Target, steps[j]);
                }

                if (flow.Kind != FlowKind.Normal)
                {
                    return flow;
                }
            }

            return Flow.Normal;
        }

        /// <summary>
        /// Runs from <paramref name="target"/> to the end of its list, then the rest of each
        /// enclosing list up to <paramref name="top"/>. The enclosing steps are not run again, so a
        /// loop entered this way ends after this pass and the other branches of an If, Switch or
        /// Try are left out.
        /// </summary>
        private Flow ResumeAt(AbstractStep target, AbstractStep top)
        {
            var owner = target.Parent;
            var index = target.Index;
            while (true)
            {
                var flow = RunSequence(owner.Childs, index);
                if (flow.Kind != FlowKind.Normal || ReferenceEquals(owner, top) || owner.Parent == null)
                {
                    return flow;
                }

                index = owner is ExecutableStep { Activity.NotForUser: true } ? int.MaxValue : owner.Index + 1;
                owner = owner.Parent;
            }
        }

        private Flow RunStep(AbstractStep abstractStep) => RunStep(abstractStep, null, out _);

        /// <param name="taken">For a branch (ElseIf, Case): whether its activity chose to run it.</param>
        private Flow RunStep(AbstractStep abstractStep, object branchData, out bool taken)
        {
            taken = false;
            if (abstractStep is not ExecutableStep step || !step.EnableStatus)
            {
                return Flow.Normal;
            }

            if (!step.IsExecutable)
            {
                throw new StepFailedException(new ScriptExceptionInfo(new InvalidOperationException(step.Title), step, _script.Path), step);
            }

            var activity = step.Activity;
            activity.Context = Context;
            activity.Logger = _manager.Logger;
            activity.CancellationToken = _token;
            activity.PauseToken = _manager.PauseToken;
            activity.BranchData = branchData;

            switch (activity)
            {
                case TryFix tryFix:
                    return RunTryFix(step, tryFix);
                case TryCatch tryCatch:
                    return RunTryCatch(step, tryCatch);
                case ExecuteScriptsInParallelActivity or ExecuteScriptsInParallelUntilAnyIsCompletedActivity:
                    return ExecuteActivity(step, activity).Flow;
            }

            var finished = false;
            try
            {
                while (true)
                {
                    var (action, flow) = ExecuteActivity(step, activity);
                    if (flow.Kind != FlowKind.Normal)
                    {
                        return flow;
                    }

                    taken = action.Type == ControlActionType.Default;
                    flow = Perform(step, action);
                    if (flow.Kind == FlowKind.ReturnFromContainer && activity is Container)
                    {
                        flow = Flow.Normal;
                    }

                    // A loop runs again until its Next says otherwise; leaving it any other way
                    // resets it for the next entry. A manager runs again after its branch.
                    var again = activity.IsLoop ? action.Type == ControlActionType.Default
                        : activity.IsManager && action.Type == ControlActionType.Branch;
                    if (flow.Kind != FlowKind.Normal || !again)
                    {
                        finished = flow.Kind == FlowKind.Normal;
                        return flow;
                    }
                }
            }
            finally
            {
                if (!finished && activity.IsLoop && activity is IResettableActivity resettable)
                {
                    resettable.Reset();
                }
            }
        }

        /// <summary> Does what the control action of a step asks, after the step ran. </summary>
        private Flow Perform(ExecutableStep step, ControlAction action)
        {
            switch (action.Type)
            {
                case ControlActionType.Default:
                    return RunSequence(step.Childs, 0);
                case ControlActionType.Return:
                    return new Flow(FlowKind.Return);
                case ControlActionType.ReturnFromContainer:
                    return new Flow(FlowKind.ReturnFromContainer);
                case ControlActionType.SmoothStop:
                    return new Flow(FlowKind.SmoothStop);
                case ControlActionType.Branch:
                    return RunBranch(step, action);
                case ControlActionType.StepById:
                    return JumpTo(action);
                default:
                    return Flow.Normal;
            }
        }

        private Flow RunBranch(ExecutableStep step, ControlAction action)
        {
            ExecutableStep Find(Type type) => BranchesOf(step, type).FirstOrDefault();

            if (action.BranchTypes.Count == 1)
            {
                var branch = Find(action.BranchTypes[0]);
                return branch == null ? Flow.Normal : RunStep(branch, action.BranchData, out _);
            }

            // ElseIf/Case branches are tried in order; the first one whose Next is Default is taken.
            foreach (var candidate in BranchesOf(step, action.BranchTypes[0]))
            {
                var flow = RunStep(candidate, action.BranchData, out var taken);
                if (taken || flow.Kind != FlowKind.Normal)
                {
                    return flow;
                }
            }

            var fallback = Find(action.BranchTypes[1]);
            return fallback == null ? Flow.Normal : RunStep(fallback, action.BranchData, out _);
        }

        private static IEnumerable<ExecutableStep> BranchesOf(AbstractStep step, Type type) =>
            step.Childs.OfType<ExecutableStep>().Where(c => c.IsExecutable && type.IsInstanceOfType(c.Activity));

        private Flow JumpTo(ControlAction action)
        {
            if (action.Context != null)
            {
                foreach (var variable in action.Context)
                {
                    Context.Add(variable);
                }
            }

            var roots = action.BranchRoots?.Cast<AbstractStep>().ToList();
            var target = FindStep(roots ?? new List<AbstractStep> { _script.Logic }, action.StepId)
                         ?? throw new KeyNotFoundException(action.StepId);

            // Roots given (TryFix): the jump stays inside them; otherwise the enclosing lists take it.
            return roots == null ? new Flow(FlowKind.Jump, target) : ResumeAt(target, roots[0].Parent);
        }

        private static AbstractStep FindStep(IEnumerable<AbstractStep> steps, string id)
        {
            foreach (var step in steps)
            {
                if (step.Id == id)
                {
                    return step;
                }

                var found = FindStep(step.Childs, id);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        private Flow RunTryCatch(ExecutableStep step, TryCatch tryCatch)
        {
            var (action, _) = ExecuteActivity(step, tryCatch);
            Flow flow;
            try
            {
                try
                {
                    flow = Perform(step, action);
                }
                catch (StepFailedException ex)
                {
                    // Run again with the error: the activity now chooses the Catch branch.
                    tryCatch.CurrentException = ex.Info;
                    (action, _) = ExecuteActivity(step, tryCatch);
                    flow = Perform(step, action);
                }
            }
            finally
            {
                var @finally = BranchesOf(step, typeof(Finally)).FirstOrDefault();
                if (@finally != null)
                {
                    var finallyFlow = RunStep(@finally);
                    if (finallyFlow.Kind != FlowKind.Normal)
                    {
                        flow = finallyFlow;
                    }
                }
            }

            return flow;
        }

        private Flow RunTryFix(ExecutableStep step, TryFix tryFix)
        {
            StepFailedException failure = null;
            while (true)
            {
                if (failure != null)
                {
                    var tryBranch = BranchesOf(step, typeof(Try)).First();
                    var roots = tryBranch.Childs.OfType<ExecutableStep>().ToList();
                    tryFix.CurrentException = failure.Info;
                    tryFix.BranchRoots = roots;
                    tryFix.StepFixID = FindStep(roots, failure.LocalStep.Id) != null ? failure.LocalStep.Id : roots.FirstOrDefault()?.Id;

                    // FixedContext stays unset: the retry goes on with the variables as the Fix branch left them.
                }

                var (action, _) = ExecuteActivity(step, tryFix);
                var isFix = action.Type == ControlActionType.Branch && action.BranchTypes[0] == typeof(Fix);
                failure = null;
                Flow flow;
                try
                {
                    flow = Perform(step, action);
                }
                catch (StepFailedException ex) when (!isFix)
                {
                    failure = ex;
                    continue;
                }

                // After the Fix branch the activity decides on a retry; otherwise the block is done.
                if (flow.Kind != FlowKind.Normal || !isFix)
                {
                    return flow;
                }
            }
        }

        /// <summary>
        /// Sets the inputs, executes the activity (with the step's error handling mode), runs a
        /// called script, writes the outputs and asks the activity what comes next.
        /// </summary>
        private (ControlAction Action, Flow Flow) ExecuteActivity(ExecutableStep step, Activity activity)
        {
            var attempts = 0;
            _manager.BreakIfNeeded(step);
            while (true)
            {
                _manager.PauseToken.WaitWhilePausedAsync().Wait(_token);
                _token.ThrowIfCancellationRequested();
                _manager.CurrentStep = step;
                try
                {
                    SetInputs(step, activity);
                    if (_manager.IsDetailLog)
                    {
                        _manager.Logger.Debug("{0}. {1}", step.GlobalIndex, step.Title);
                    }

                    // A remote activity with a runtimer runs there; its outputs come from the activity sent back.
                    var started = System.Diagnostics.Stopwatch.GetTimestamp();
                    var executed = activity;
                    if ((activity as IRemoteActivity)?.GetRemoteRuntimer(step.SelectedOptionId) is { } runtimer)
                    {
                        executed = runtimer.ExecuteActivityRemotelyAsync(activity, step.SelectedOptionId, _token).GetAwaiter().GetResult();
                    }
                    else
                    {
                        activity.Execute(step.SelectedOptionId);
                    }

                    _manager.ProfileStep(step, started);
                    var flow = activity switch
                    {
                        ExecuteScript call => CallScript(step, call),
                        ExecuteScriptsInParallelActivity or ExecuteScriptsInParallelUntilAnyIsCompletedActivity => RunParallel(step, activity),
                        _ => Flow.Normal
                    };
                    SetOutputs(step, executed);
                    if (activity is WriteLog writeLog)
                    {
                        _manager.Logger.Write(NLog.LogLevel.FromString(writeLog.Level.ToString()), writeLog.Text ?? string.Empty);
                    }

                    return (activity.Next(), flow);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException && _token.IsCancellationRequested))
                {
                    var handles = step.AllowsExceptionHandling;
                    if (handles && step.ExceptionHandlingMode == ExceptionHandlingMode.Retry && attempts++ < step.RetryCount)
                    {
                        _manager.Logger.Warn("{0}. {1}: {2}", step.GlobalIndex, step.Title, ex.Message);
                        continue;
                    }

                    if (handles && step.ExceptionHandlingMode == ExceptionHandlingMode.Skip)
                    {
                        _manager.Logger.Warn("{0}. {1}: {2}", step.GlobalIndex, step.Title, ex.Message);
                        return (ControlAction.Next, Flow.Normal);
                    }

                    var info = ex is StepFailedException inner
                        ? new ScriptExceptionInfo(inner.Info.Exception, inner.Info.Step, inner.Info.ScriptPath, inner.Info.MainScriptPosition ?? step.GlobalIndex.ToString())
                        : new ScriptExceptionInfo(ex, step, _script.Path);
                    if (ex is not StepFailedException && _manager.WaitOnStepError(info, _token) is { } retry)
                    {
                        if (retry)
                        {
                            continue;
                        }

                        return (ControlAction.Next, Flow.Normal);
                    }

                    throw new StepFailedException(info, step);
                }
            }
        }

        private static bool IsVisible(ExecutableStep step, Property property) =>
            property.Options.Length == 0 || !step.SelectedOptionId.HasValue || property.Options.Contains(step.SelectedOptionId.Value);

        private void SetInputs(ExecutableStep step, Activity activity)
        {
            foreach (var value in step.PropertyValues)
            {
                var info = value.Property?.PropertyInfo;
                var property = value.Property;
                if (info == null || property == null || property.IsOut || !IsVisible(step, property))
                {
                    continue;
                }

                object result;
                switch (value.DataType)
                {
                    case StepPropertyValueDataType.Expression when !string.IsNullOrWhiteSpace(value.Expression):
                        result = Evaluate(value.Expression, info.PropertyType);
                        break;
                    case StepPropertyValueDataType.XPath when value.XPathSettings != null:
                        result = info.PropertyType.IsInstanceOfType(value.XPathSettings) ? value.XPathSettings : value.XPathSettings.XPath;
                        break;
                    case StepPropertyValueDataType.Value when value.Value != null:
                        result = value.Value;
                        break;
                    default:
                        continue;
                }

                if (result is ExpressionArguments arguments)
                {
                    arguments.ExecutedValues = arguments.ToDictionary(a => a.ArgumentName, a => string.IsNullOrWhiteSpace(a.Expression) ? null : Evaluate(a.Expression, typeof(object)));
                }

                info.SetValue(activity, Coder.ConvertTo(result, info.PropertyType));
            }

            // Relative script paths are taken from the project folder (or the calling script's).
            if (activity is ExecuteScript call && !string.IsNullOrWhiteSpace(call.FilePath) && !System.IO.Path.IsPathRooted(call.FilePath))
            {
                call.FilePath = System.IO.Path.Combine(_manager.Directory ?? System.IO.Path.GetDirectoryName(_script.Path) ?? string.Empty, call.FilePath);
            }
        }

        /// <summary> Each output property with an expression names the variable that gets its value. </summary>
        private void SetOutputs(ExecutableStep step, Activity activity)
        {
            foreach (var value in step.PropertyValues)
            {
                var info = value.Property?.PropertyInfo;
                if (info == null || value.Property is not { IsOut: true } || !IsVisible(step, value.Property)
                    || value.DataType != StepPropertyValueDataType.Expression || string.IsNullOrWhiteSpace(value.Expression))
                {
                    continue;
                }

                // An undeclared name is declared when the output is dynamic, typed by the property
                // (IsUseType) or by the value.
                var name = value.Expression.Trim();
                var result = info.GetValue(activity);
                var isOut = info.GetCustomAttribute<IsOut>();
                if (Context.TryGet(name, out var variable))
                {
                    variable.Value = result == null ? null : Coder.ConvertTo(result, variable.Type);
                }
                else if (isOut?.IsDynamic == true)
                {
                    Context.Add(name, null, DataElementType.Simple, isOut.IsUseType ? info.PropertyType : result?.GetType() ?? info.PropertyType, result);
                }
                else
                {
                    throw new KeyNotFoundException(name);
                }
            }
        }

        /// <summary>
        /// Evaluates a property expression with Coder; "~Namespace;" at its start adds a using. A
        /// bare variable name is read from the context without compiling.
        /// </summary>
        private object Evaluate(string expression, Type type)
        {
            var parsed = UserCSharpCodeParser.Parse(expression);
            if (Context.TryGet(parsed.TrimmedCSharpCode, out var variable))
            {
                return variable.Value == null ? null : Coder.ConvertTo(variable.Value, type);
            }

            return Coder.ExecuteExpression(parsed.TrimmedCSharpCode, Coder.DefaultNamespaces.Concat(parsed.ImportedNamespaces).Distinct(), Context, type);
        }

        private (ScriptRunner Runner, Dictionary<string, object> Arguments) PrepareCall(ExecuteScript call, CancellationToken token)
        {
            var script = new FileSaver(call.FilePath).ReadScript(out var exception)
                         ?? throw (exception ?? new System.IO.FileNotFoundException(call.FilePath));
            var arguments = call.Parameters?.ExecutedValues ?? new Dictionary<string, object>();
            if (arguments.Keys.Any(name => script.Params.All(p => p.Name != name)))
            {
                throw new ArgumentException(LocalizedStrings.Error_Parameters_NamesNotMatch);
            }

            return (new ScriptRunner(_manager, script, token), arguments);
        }

        private Flow CallScript(ExecutableStep step, ExecuteScript call)
        {
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(_token);
            if (call.Timeout > 0)
            {
                timeout.CancelAfter(TimeSpan.FromSeconds(call.Timeout));
            }

            var (runner, arguments) = PrepareCall(call, timeout.Token);
            try
            {
                return runner.Run(arguments) == FlowKind.SmoothStop ? new Flow(FlowKind.SmoothStop) : Flow.Normal;
            }
            catch (OperationCanceledException) when (!_token.IsCancellationRequested)
            {
                throw new TimeoutException(LocalizedStrings.ExecuteScript_Operation_Timeout);
            }
        }

        /// <summary>
        /// Runs the scripts of the ExecuteScript children at once. "Until any" cancels the others
        /// when the first ends; otherwise all are awaited and their final variables kept in
        /// Snapshots, in child order.
        /// </summary>
        private Flow RunParallel(ExecutableStep step, Activity activity)
        {
            var untilAny = activity is ExecuteScriptsInParallelUntilAnyIsCompletedActivity;
            using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(_token);
            var calls = new List<(ScriptRunner Runner, Dictionary<string, object> Arguments)>();
            foreach (var child in step.Childs.OfType<ExecutableStep>().Where(c => c.EnableStatus && c.Activity is ExecuteScript))
            {
                var call = (ExecuteScript)child.Activity;
                SetInputs(child, call);
                call.Execute(child.SelectedOptionId);
                calls.Add(PrepareCall(call, cancellation.Token));
            }

            var tasks = calls.Select(c => Task.Run(() => c.Runner.Run(c.Arguments))).ToArray();
            if (untilAny && tasks.Length > 0)
            {
                Task.WaitAny(tasks);
                cancellation.Cancel();
            }

            try
            {
                Task.WaitAll(tasks);
            }
            catch (AggregateException ex)
            {
                var error = ex.InnerExceptions.FirstOrDefault(e => e is not OperationCanceledException);
                if (error != null || !untilAny)
                {
                    ExceptionDispatchInfo.Capture(error ?? ex.InnerException).Throw();
                }
            }

            if (activity is ExecuteScriptsInParallelActivity parallel)
            {
                parallel.Snapshots = calls.Select(c => c.Runner.Context.ToSnapshot()).ToList();
            }

            return tasks.Any(t => t.Status == TaskStatus.RanToCompletion && t.Result == FlowKind.SmoothStop) ? new Flow(FlowKind.SmoothStop) : Flow.Normal;
        }
    }
}
