/*
 * Wraps a completion item for the AvalonEdit completion list. The constructor copies the item's
 * text, keeps its pending description task and picks an icon from its tags. While the list is open
 * the editor reads Content, Description and Image, and it calls Complete when an entry is chosen.
 * The description is never waited on.
 */
using System.Threading.Tasks;
using System.Windows.Media;
using VALVINOR.Engine;
using BR.Helpers;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using Studio.Enums;
using LocalizationUI = Studio.LocalizationUI;

namespace Studio.Project.Helpers
{
    internal partial class CodeComplitionData : ICompletionData
    {
        /// <summary>
        /// The description arrives as a task, so the list can open before it has finished.
        /// </summary>
        private readonly Task<string> _descriptionTask;

        public CodeComplitionData(CompletionItemImpl completionItem)
        {
            Text = completionItem.Text;
            _descriptionTask = completionItem.Description;
            Image = GetImageByTags(completionItem.Tags);
        }

        public ImageSource Image { get; set; }

        public string Text { get; set; }

        public object Content => Text;

        public object Description
        {
            get
            {
                // Only a task that ran to completion gives text. A task that is still running,
                // faulted or canceled keeps showing the loading text, so reading Result here never
                // blocks or throws.
                if (_descriptionTask.IsCompletedSuccessfully)
                {
                    return _descriptionTask.Result;
                }
                return LocalizationUI.UIElements.CodeComplition_LoadingText;
            }
        }

        /// <summary>
        /// The tags are checked in a fixed order and the first match wins. For example, tags
        /// holding both "Protected" and "Internal" give Protected, and tags with none of the four
        /// give Public.
        /// </summary>
        private static Accessibility GetAccessibility(System.Collections.Immutable.ImmutableArray<string> tags)
        {
            if (tags.Contains("Public"))
            {
                return Accessibility.Public;
            }
            else if (tags.Contains("Protected"))
            {
                return Accessibility.Protected;
            }
            else if (tags.Contains("Internal"))
            {
                return Accessibility.Internal;
            }
            else if (tags.Contains("Private"))
            {
                return Accessibility.Private;
            }
            return Accessibility.Public;
        }

        public double Priority { get; set; }

        public void Complete(TextArea textArea, ISegment completionSegment, System.EventArgs insertionRequestEventArgs)
        {
            // The whole segment the user typed is replaced with Text. The event arguments are not
            // read.
            textArea.Document.Replace(completionSegment, Text);
        }
    }
}
