/*
 * Turns a flowchart node into an editable comment. The template's text box ignores the mouse until
 * a double-click on the node makes it hit-testable and focuses it, and losing focus makes it
 * ignore the mouse again. The LostFocus subscription is made when template parts are found,
 * dropped on Unloaded and restored on Loaded, so a node that leaves and re-enters the visual tree
 * still has one handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using VALVINOR.Logic;
using ReactiveUI;
using UI.Controls;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Controls.Flowchart
{
    [TemplatePart(Name = CommentTextBoxPartName, Type = typeof(RaldeVoTextBox))]
    public sealed class CommentNode : SingleNode
    {
        private const string CommentTextBoxPartName = "PART_CommentTextBox";
        private RaldeVoTextBox? _commentTextBox;

        public CommentNode()
        {
            Loaded += HandleLoaded;
            Unloaded += HandleUnloaded;
        }

        /// <summary>
        /// Restores the handlers that an earlier unload removed.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves one subscription whether or not an unload ran before
            // this load.
            Unloaded -= HandleUnloaded;
            Unloaded += HandleUnloaded;

            if (_commentTextBox is not null)
            {
                _commentTextBox.LostFocus -= HandleCommentTextBoxLostFocus;
                _commentTextBox.LostFocus += HandleCommentTextBoxLostFocus;
            }
        }

        private protected override void FindTemplateParts()
        {
            base.FindTemplateParts();

            _commentTextBox = (RaldeVoTextBox?)GetTemplateChild(CommentTextBoxPartName);
            if (_commentTextBox is not null)
            {
                _commentTextBox.LostFocus += HandleCommentTextBoxLostFocus;
            }
        }

        /// <summary>
        /// Replaces the base double-click action with starting an edit, and does nothing when the
        /// template has no text box part.
        /// </summary>
        private protected override void DoubleLeftMouseDown()
        {
            if (_commentTextBox is not null)
            {
                _commentTextBox.IsHitTestVisible = true;
                _commentTextBox.Focus();
            }
        }

        /// <summary>
        /// Ends editing: the text box stops taking mouse input until the next double-click on the
        /// node.
        /// </summary>
        private void HandleCommentTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            ((RaldeVoTextBox)sender).IsHitTestVisible = false;
        }

        /// <summary>
        /// Unsubscribes itself and the text box handler on unload. A node that is
        /// reloaded later gets both handlers back when it loads.
        /// </summary>
        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= HandleUnloaded;

            if (_commentTextBox is not null)
            {
                _commentTextBox.LostFocus -= HandleCommentTextBoxLostFocus;
            }
        }
    }
}
