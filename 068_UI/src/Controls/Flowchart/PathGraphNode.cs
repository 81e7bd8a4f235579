/*
 * A flowchart connector control for path-graph nodes that sets up its own reposition behavior with
 * both drag axes turned off and attaches it to itself.
 */
using System.Windows;

namespace UI.Controls.Flowchart
{
    using UI.Behaviors;
    using UI.Flowchart.ViewModels;
    using Microsoft.Xaml.Behaviors;

    public sealed class PathGraphNode : Connector<PathGraphNodeViewModel>
    {
        #region Fields

        private readonly RepositionBehavior _repositionBehavior;

        #endregion

        #region Constructors

        public PathGraphNode()
        {
            // Both axes are disabled and the minimum offsets are zero, so the behavior holds the
            // node's position without letting the user drag it.
            _repositionBehavior = new RepositionBehavior()
            {
                MinXOffset = 0,
                MinYOffset = 0,
                AllowDragOnXAxis = false,
                AllowDragOnYAxis = false,
                IsAttached = false,
            };

            Interaction.GetBehaviors(this).Add(_repositionBehavior);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the instance added to this control's behaviors, so base-class code works on the
        /// attached behavior.
        /// </summary>
        public override RepositionBehavior RepositionBehavior => _repositionBehavior;

        #endregion
    }
}
