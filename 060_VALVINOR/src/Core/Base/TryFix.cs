/*
 * Retry activity built on TryCatch. It runs the Try child, hands each recorded exception to the
 * Fix child, and then retries from the failed step or from the start of Try. Execute advances a
 * state machine based on CurrentException, which the context sets. Next turns the resulting state
 * into a branch or step action. A Counter of 1 or more limits the retries.
 */
using System;
using System.Collections.Generic;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Engine;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Logic;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    [LocalizableScreenName("Activities_TryFix_ScreenName")]
    [LocalizableDescription("Activities_TryFix_Description")]
    [LocalizableRepresentation("Activities_TryFix_Representation")]
    [CanHasChilds(false)]
    [Childs(typeof(Try), typeof(Fix))]
    [LocalizablePath("Activities_TryCatch_Path")]
    [Image(typeof(TryFix), "BR.BaseActivities.Icons.tryfix.svg")]
    [DisplayAsTree]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [PathIndex(10, 70)]
    public class TryFix : TryCatch
    {
        #region Properties

        [LocalizableScreenName("Activities_TryFix_StartWithErrorStep_ScreenName")]
        [LocalizableDescription("Activities_TryFix_StartWithErrorStep_Description")]
        public bool StartWithErrorStep { get; set; } = true;

        #endregion

        #region Internal properties

        /// <summary>
        /// Устанавливается в контексте
        /// </summary>
        internal string StepFixID { get; set; }

        /// <summary>
        /// Устанавливается в контексте
        /// </summary>
        internal Context FixedContext { get; set; }

        /// <summary>
        /// Устанавливается в контексте
        /// </summary>
        internal IEnumerable<ExecutableStep> BranchRoots { get; set; }

        #endregion

        /// <summary>
        /// True means no retry limit. It becomes false only when Counter is 1 or more at start, and
        /// StopTryFixAction sets it back to true.
        /// </summary>
        private bool _infinityLoop = true;

        private TryFixState _currentState;
        /// <summary>
        /// Remaining retry budget in limited mode: copied from Counter at start, then reduced once
        /// at start and once per completed fix.
        /// </summary>
        private int _counter;

        /// <summary>
        /// Holds the latest error even after _currentException is cleared, so the final failure can
        /// carry it as the inner exception.
        /// </summary>
        private ScriptExceptionInfo _lastScriptException;


        [LocalizableScreenName("Activities_TryFix_Counter")]
        [LocalizableDescription("Activities_TryFix_Counter_Description")]
        public int Counter { get; set; }

        public override void Execute(int? optionID)
        {
            // Start of a run: unless an exception is pending or a fix is in progress, the retry
            // budget is set up again and the state goes back to Starting.
            if (_currentState != TryFixState.Fixing && CurrentException == null)
            {
                if (Counter >= 1)
                {
                    _counter = Counter;
                    _infinityLoop = false;
                }
                _currentException = null;
                _currentState = TryFixState.Starting;
            }
            
            switch (_currentState)
            {
                case TryFixState.Starting:
                    // The first attempt uses one unit of the budget, so Counter=2 leaves _counter
                    // at 1 before Try runs.
                    if (_counter > 0)
                    {
                        _counter--;
                    }

                    _currentState = TryFixState.Trying;
                    return;

                default:
                    _currentException = CurrentException;
                    CurrentException = null;

                    if (_currentException != null)
                    {
                        _currentState = TryFixState.Fixing;
                        _lastScriptException = _currentException;
                        return;
                    }
                    else
                    {
                        if (_currentState == TryFixState.Fixing)
                        {
                            // The budget is spent after a fix. With Counter=2 and a step that
                            // keeps failing, the first fix takes _counter from 1 to 0; the second
                            // fix reaches this point and throws, with the last error as the inner
                            // exception.
                            if (_counter <= 0 && !_infinityLoop)
                            {
                                StopTryFixAction();
                                throw new InvalidOperationException(LocalizedStrings.Activities_TryFix_ErrorMessage, _lastScriptException?.Exception);
                            }
                            if (_infinityLoop)
                            {
                                _currentState = TryFixState.Retry;
                                return;
                            }
                            _counter--;
                            _currentState = TryFixState.Retry;
                            return;
                        }

                        if (_currentState == TryFixState.Trying || _currentState == TryFixState.Retry)
                        {
                            StopTryFixAction();
                        }
                        return;
                    }
            }
        }

        public override Engine.ControlActions.ControlAction Next()
        {
            switch (_currentState)
            {
                case TryFixState.Fixing:
                    return Engine.ControlActions.ControlAction.Branch<Fix>(_currentException);
                case TryFixState.Retry:
                    if (StartWithErrorStep)
                    {
                        // Resumes at the step that failed, using the branch roots and context the
                        // context supplied. The three fields are cleared once the action is built,
                        // so a later retry cannot reuse a stale target.
                        var action = Engine.ControlActions.ControlAction.StepByID(StepFixID, BranchRoots, FixedContext);

                        StepFixID = null;
                        BranchRoots = null;
                        FixedContext = null;

                        return action;
                    }
                    else
                    {
                        // Without StartWithErrorStep the whole Try branch runs again from its
                        // first step.
                        return Engine.ControlActions.ControlAction.Branch<Try>();
                    }
                case TryFixState.Stop:
                    // Stop lasts for one call: Next leaves the activity and sets Starting again
                    // for the next entry.
                    _currentState = TryFixState.Starting;
                    return Engine.ControlActions.ControlAction.Next;
                default:
                    return Engine.ControlActions.ControlAction.Branch<Try>();
            }
        }

        private void StopTryFixAction()
        {
            // Clears the budget and the failed-step ID and restores unlimited mode; BranchRoots
            // and FixedContext are left unchanged.
            _counter = 0;
            StepFixID = null;
            _currentState = TryFixState.Stop;
            _infinityLoop = true;
        }
    }
}
