/*
 * Converts a drag-and-drop library's drop information into the studio's own drop payloads.
 * StepDragData carries steps being dragged, and ToStepDropData unwraps it; ToFileDropData accepts
 * either an OS file-drop data object or a project tree file item. Both methods return null when
 * the dragged data is of another kind. When the item under the pointer is a step, the result also
 * carries that step, the insert position and whether the pointer is directly over the element;
 * otherwise it carries the payload alone.
 */
namespace Studio.DragDrop {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;

    using VALVINOR.Logic;

    using GongSolutions.Wpf.DragDrop;
    using GongSolutions.Wpf.DragDrop.Utilities;

    using Studio.ViewModels.ProjectScreen;
    using Studio.ViewModels.ProjectScreen.Panels;


    internal static class IDropInfoExtensions {
        public static StepDropData? ToStepDropData(this IDropInfo dropInfo) {
            if (dropInfo.Data is StepDragData { } data) {
                if (dropInfo.TargetItem is AbstractStep target) {
                    return new StepDropData(
                        data.Steps,
                        target,
                        dropInfo.GetDropPosition(),
                        dropInfo.IsDirectlyOverElement());
                }

                // Reached when dropping onto empty space or a non-step item, so the payload has no
                // target and position.
                return new StepDropData(data.Steps);
            }

            return null;
        }

        public static FileDropData? ToFileDropData(this IDropInfo dropInfo) {
            if (dropInfo.Data is DataObject { } dataObject && dataObject.ContainsFileDropList()) {
                // Only get existing Files
                var files = dataObject.GetFileDropList().Cast<string>().Where(File.Exists);
                if (dropInfo.TargetItem is AbstractStep target) {
                    return new FileDropData(
                        files,
                        target,
                        dropInfo.GetDropPosition(),
                        dropInfo.IsDirectlyOverElement());
                }

                return new FileDropData(files);
            } else if (dropInfo.Data is ProjectTreeFileViewModel viewModel && !String.IsNullOrEmpty(viewModel.FullPath)) {
                var filePath = viewModel.FullPath;
                if (dropInfo.TargetItem is AbstractStep target) {
                    return new FileDropData(
                        new[] { filePath },
                        target,
                        dropInfo.GetDropPosition(),
                        dropInfo.IsDirectlyOverElement());
                }

                return new FileDropData(new[] { filePath });
            }

            return null;
        }

        /// <summary>
        /// Uses InsertPosition, which reflects where around the target item the drop would insert.
        /// </summary>
        private static DropPosition GetDropPosition(this IDropInfo dropInfo) => dropInfo.InsertPosition;

        /// <summary>
        /// Delegates to the library's DirectlyOverElement check with the drop point, the visual
        /// target item and the visual target.
        /// </summary>
        private static bool IsDirectlyOverElement(this IDropInfo dropInfo)
            => dropInfo.DropPosition.DirectlyOverElement(
                dropInfo.VisualTargetItem,
                dropInfo.VisualTarget);
    }

    public class StepDragData {
        public StepDragData(IEnumerable<AbstractStep> steps, ScriptDocumentViewModel source = null)
        {
            if (steps == null) {
                throw new ArgumentNullException(nameof(steps));
            }

            // Copying into an immutable array detaches the steps from the caller's sequence, so
            // later changes to it do not alter the drag data.
            Steps = System.Collections.Immutable.ImmutableArray.ToImmutableArray(steps);
            Source = source;
        }

        public System.Collections.Immutable.ImmutableArray<AbstractStep> Steps { get; }

        public ScriptDocumentViewModel Source { get; }
    }
}
