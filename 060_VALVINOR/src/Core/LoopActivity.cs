using VALVINOR.Core.Attributes;
using VALVINOR.Engine.ControlActions;

namespace VALVINOR.Core
{
    /// <summary>
    /// An activity that supports looping.
    /// </summary>
    [IsLoop]
    [CanHasChilds]
    public abstract class LoopActivity : Activity, IResettableActivity
    {
        /// <summary>
        /// Starts true so the first Execute initializes the loop instead of advancing it; Next sets
        /// it back when the loop ends, and Reset when the loop is left early by a break or an error.
        /// </summary>
        private bool _isFirstIteration = true;

        /// <summary>
        /// Get the values necessary for the iteration.
        /// </summary>
        public abstract void GetDataForIteration();

        /// <summary>
        /// Increment iterator values.
        /// </summary>
        public abstract void IncrementIterator();

        /// <summary>
        /// Determines if an iteration is possible.
        /// </summary>
        /// <returns>True if an iteration is possible. Otherwise - false.</returns>
        public abstract bool CanIterate();

        /// <summary>
        /// Loop initialization
        /// </summary>
        public virtual void InitializeLoop()
        { }

        /// <inheritdoc/>
        public override void Execute(int? optionID)
        {
            // The first pass runs InitializeLoop and later passes run IncrementIterator, never
            // both; data for the iteration is read after either.
            if (_isFirstIteration)
            {
                _isFirstIteration = false;
                InitializeLoop();
            }
            else
            {
                IncrementIterator();
            }

            GetDataForIteration();
        }

        /// <summary>
        /// Reset iterator; the next run of this step starts a fresh loop from InitializeLoop.
        /// </summary>
        public virtual void Reset()
        {
            _isFirstIteration = true;
        }

        /// <inheritdoc/>
        public override ControlAction Next()
        {
            // While iteration is still possible the default action is returned, so the loop body
            // runs again.
            if (CanIterate())
            {
                return ControlAction.Default;
            }

            // Clearing the flag before Reset means the next run of this step starts a fresh loop
            // from InitializeLoop.
            _isFirstIteration = true;
            Reset();

            return ControlAction.Next;
        }
    }
}
