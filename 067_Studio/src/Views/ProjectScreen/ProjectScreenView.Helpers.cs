/*
 * Helper members of the project screen view connect view-model state to the AvalonDock layout and
 * to the window title. Panel visibility changes go through ShowPanelByContentId, which can move a
 * panel to the end of the first bottom-side group before showing it. Tab closes from the dock
 * manager are intercepted and passed to the view model's ClosingDocument and CloseDocument
 * commands. Static helpers format counts and visibility and walk the layout tree depth-first, and
 * the interaction handlers run their UI work on the main thread scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AvalonDock;
using AvalonDock.Layout;
using VALVINOR.Engine;
using VALVINOR.Logic;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.Project.Helpers;
using Studio.ViewModels.Editors;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools.AdvancedSearch;
using Studio.Views.ProjectScreen.Tools;
using Studio.Assistive;
using Studio.Helpers;
using UI;
using Binding = System.Windows.Data.Binding;

namespace Studio.Views.ProjectScreen
{
    public partial class ProjectScreenView : ReactiveUserControl<ProjectScreenViewModel>
    {
        private void HandleCanExecuteStartByStep(bool canExecute)
        {
            _canExecuteStartByStep = canExecute;
        }
        
        internal static Visibility BooleanToVisibility(bool b)
        {
            return b ? Visibility.Visible : Visibility.Collapsed;
        }


        /// <summary>
        /// Returns null when no document is given, otherwise the name joined to the base title, so
        /// "Main" gives "Main - " followed by BaseTitle.
        /// </summary>
        private string GetTitle(ScriptDocumentViewModel? document, string name)
        {
            return document == null ? null : $"{name} - {BaseTitle}";
        }
        
        private string GetTitle(ProjectTreeViewModel? project, string name)
        {
            return project == null ? null : $"{name} - {BaseTitle}";
        }
        
        /// <summary>
        /// The project name wins over the document name, and BaseTitle is used only when both are
        /// null.
        /// </summary>
        private string UpdateMainWindowTitle(string? documentName, string? projectName)
        {
            return projectName ?? documentName ?? BaseTitle;
        }

        private void Documents_OnRemove(ScriptDocumentView item)
        {
            _scriptDocumentViews.Remove(item);
        }

        /// <summary>
        /// Setting the source to null detaches the bound document collection from the dock manager.
        /// </summary>
        private void Layout_Changed()
        {
            dockManager.DocumentsSource = null;
        }

        private LayoutContent GetLayoutContent(ScriptDocumentViewModel? viewModel)
        {
            return FindLayoutContent(dockManager.Layout, viewModel);
        }

        private void OnContextVariablesChanged(bool isValid)
        {
            ShowPanelByContentId(
                ViewModel!.ContextVariablesPanelViewModel.ContentId, isValid
            );
        }

        private void OnWatchChanged(bool isValid)
        {
            ShowPanelByContentId(
                ViewModel!.WatchPanelViewModel.ContentId, isValid
            );
        }
        
        /// <summary>
        /// A positive count is appended in parentheses, so ("Watch", 3) gives "Watch (3)". A count
        /// of zero or less leaves the title unchanged.
        /// </summary>
        internal static string ApplyCount(string title, int count)
        {
            return count > 0 ? $"{title} ({count})" : title;
        }

        private void ShowPanelByContentId(string panelContentId, bool isValid)
        {
            var anchorable = GetLayoutAnchorableByContentId(panelContentId);

            if (isValid)
            {
                // Only the first anchor group on the bottom side is used as the target for a shown
                // panel.
                var layoutAnchorGroup = dockManager.Layout.BottomSide.Children.FirstOrDefault();

                // Already tail or layoutAnchorGroup does not exist
                if (layoutAnchorGroup != null && layoutAnchorGroup.ChildrenCount != 0 && layoutAnchorGroup != anchorable.Parent)
                {
                    // Moving to tail
                    anchorable.Parent.RemoveChild(anchorable);
                    layoutAnchorGroup.Children.Add(anchorable);
                }
            }


            // This runs for both cases, so an invalid panel is hidden without being moved. A shown
            // panel is left visible but not active.
            anchorable.IsVisible = isValid;
            anchorable.IsActive = false;
        }

        private void AddClosingHandler(EventHandler<DocumentClosingEventArgs> handler)
        {
            dockManager.DocumentClosing += handler;
        }

        private void RemoveClosingHandler(EventHandler<DocumentClosingEventArgs> handler)
        {
            dockManager.DocumentClosing -= handler;
        }
        
        private async void OnDocumentClosing(EventPattern<DocumentClosingEventArgs> x)
        {
            // Cancel is set before the first await, while the dock manager still reads the event
            // args, so the tab never closes on its own. It closes only if ClosingDocument returns
            // true and CloseDocument then runs.
            x.EventArgs.Cancel = true;
            // The cast assumes every document's content implements IViewFor of
            // ScriptDocumentViewModel; any other content throws InvalidCastException.
            var documentView = (IViewFor<ScriptDocumentViewModel>)x.EventArgs.Document.Content;
            var scriptDocument = documentView.ViewModel;
            if (await ViewModel!.ClosingDocument.Execute(scriptDocument)){
                await ViewModel!.CloseDocument.Execute(scriptDocument);
            }
        }

        private ScriptDocumentViewModel? TabControl_OnKeyUp(KeyEventArgs a)
        {
            return ViewModel!.ActiveDocument;
        }
        
        private async void SaveDocumentCore(ScriptDocumentViewModel? scriptDocument)
        {
            // Runs the same confirm-then-close sequence as OnDocumentClosing, and does nothing
            // when ViewModel is null.
            if (ViewModel != null && await ViewModel.ClosingDocument.Execute(scriptDocument))
            {
                await ViewModel.CloseDocument.Execute(scriptDocument);
            }
        }

        IObservable<KeyEventArgs> ShowTextBoxChanged(bool a)
        {
            return StepSearchTextBox.Events().KeyDown;
        }

        private string SubTitle(AbstractStep step)
        {
            // The subtitle is the count of flattened child steps under the step's root, formatted
            // as text.
            return StepFlattenedChildsCount(step.RootStep).ToString();
        }

        IObservable<Unit> ShowAdvancedSearch(InteractionContext<AdvancedSearchViewModel, bool> context)
        {
            return Observable.Start(() =>
            {
                var dialog = new AdvancedSearchView
                {
                    ViewModel = context.Input,
                    Owner = this.GetWindow()
                };
                // ShowDialog returns a nullable bool, so a dialog that is cancelled or closed
                // without a result gives false.
                context.SetOutput(dialog.ShowDialog() == true);
            }, RxApp.MainThreadScheduler);
        }

        IObservable<Unit> ShowDockPanel(InteractionContext<Unit, Unit> interaction)
        {
            // The search results panel is selected at once on the calling thread, before anything
            // subscribes. Only setting the output waits for the main thread scheduler.
            GetLayoutAnchorableByContentId(ViewModel.SearchResultViewModel.ContentId).IsSelected = true;
            return Observable.Start(() =>
            {
                interaction.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Walks the tree in pre-order: each element is yielded before its descendants, and the
        /// container passed in is not yielded itself. Nested iterators handle each level of depth.
        /// </summary>
        internal static IEnumerable<ILayoutElement> SearchLayoutElements(ILayoutContainer container)
        {
            foreach (var layoutElement in container.Children)
            {
                yield return layoutElement;
                if (layoutElement is ILayoutContainer childContainer)
                {
                    foreach (var subChildLayoutElement in SearchLayoutElements(childContainer))
                    {
                        yield return subChildLayoutElement;
                    }
                }
            }
        }
    }
}
