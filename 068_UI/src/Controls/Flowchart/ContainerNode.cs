/*
 * Draws a container node that can be expanded and collapsed and that mirrors its
 * ContainerNodeViewModel. The expand toggle and the view model's IsExpanded stay in step both
 * ways. The Checked and Unchecked handlers, attached only between OnActivate and OnDeactivate,
 * write the view model, and view-model changes set the toggle. Size, header height, drag-over and
 * child state are copied in full by SyncPropertiesWithViewModel and one at a time by
 * ViewModelPropertyChanged and UpdateBounds. A double-click on the content header goes to the base
 * node's double-click handling.
 */
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using AvalonDock.Layout;
using Microsoft.Xaml.Behaviors;
using UI.Behaviors;
using UI.Flowchart.Models;
using UI.Flowchart.ViewModels.StepNodes;
using RepositionBehavior = UI.Behaviors.RepositionBehavior;
using ReactiveUI;
using Microsoft.Win32;
using UI.Flowchart.ViewModels.StepNodes.Containers;
using VALVINOR.Logic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.ComponentModel;

namespace UI.Controls.Flowchart
{
    [TemplatePart(Name = RootBorderPartName, Type = typeof(Border))]
    [TemplatePart(Name = HeaderBorderPartName, Type = typeof(Border))]
    [TemplatePart(Name = ExpandBtnPartName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = ContentHeaderBorderPartName, Type = typeof(Border))]
    public class ContainerNode : Node<ContainerNodeViewModel>
    {
        private const string RootBorderPartName = "PART_RootBorder";
        private const string HeaderBorderPartName = "PART_HeaderBorder";
        private const string ExpandBtnPartName = "PART_ExpandButton";
        private const string ContentHeaderBorderPartName = "PART_ContentHeaderBorder";
        private Border? _rootBorder;
        private Border? _headerBorder;
        private ToggleButton? _expandButton;
        private Border? _contentHeaderBorder;

        /// <summary>
        /// Read-only outside this class; the private setters of HasChilds and IsExpanded only copy
        /// the view model's values.
        /// </summary>
        public static readonly DependencyPropertyKey HasChildsPropertyKey = DependencyProperty.RegisterReadOnly(nameof(HasChilds),
            typeof(bool),
            typeof(ContainerNode),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyPropertyKey IsExpandedPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsExpanded),
            typeof(bool),
            typeof(ContainerNode),
            new FrameworkPropertyMetadata(false));

        public ContainerNode()
        {
            // Lets the container receive drag-and-drop events.
            AllowDrop = true;

        }

        public bool HasChilds
        {
            get
            {
                return (bool)GetValue(HasChildsPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(HasChildsPropertyKey, value);
            }
        }

        public bool IsExpanded
        {
            get
            {
                return (bool)GetValue(IsExpandedPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(IsExpandedPropertyKey, value);
            }
        }

        private protected override void FindTemplateParts()
        {
            base.FindTemplateParts();

            _rootBorder = (Border?)GetTemplateChild(RootBorderPartName);
            _headerBorder = (Border?)GetTemplateChild(HeaderBorderPartName);
            _expandButton = (ToggleButton?)GetTemplateChild(ExpandBtnPartName);
            _contentHeaderBorder = (Border?)GetTemplateChild(ContentHeaderBorderPartName);

            // Starts checked. The view model's IsExpanded replaces this whenever
            // SyncPropertiesWithViewModel runs or IsExpanded changes.
            if (_expandButton is not null)
            {
                _expandButton.IsChecked = true;
            }

            if (_contentHeaderBorder is not null)
            {
                // Double-clicks on the content header go through the base node's handler, which
                // ignores clicks whose source is a button.
                _contentHeaderBorder.PreviewMouseDown += HandlePreviewMouseDown;
            }
        }

        private protected override void OnActivate(CompositeDisposable d)
        {
            base.OnActivate(d);

            if (_expandButton is not null)
            {
                // These are removed in OnDeactivate, so toggle changes reach the view model only
                // while the node is active.
                _expandButton.Checked += HandleExpandButtonChecked;
                _expandButton.Unchecked += HandleExpandButtonUnchecked;
            }

            if (_descriptionPresenter is not null)
            {
                // Renders the step description with the flowchart's ContainerNodeHeaderTemplate.
                _descriptionPresenter.ContentTemplate = _flowchart.ContainerNodeHeaderTemplate;
            }
        }

        private protected override void OnDeactivate()
        {
            base.OnDeactivate();

            if (_expandButton is not null)
            {
                _expandButton.Checked -= HandleExpandButtonChecked;
                _expandButton.Unchecked -= HandleExpandButtonUnchecked;
            }
        }

        private protected override void ViewModelPropertyChanged(PropertyChangedEventArgs e)
        {
            base.ViewModelPropertyChanged(e);

            if (e.PropertyName == nameof(ViewModel.IsExpanded))
            {
                // If the value differs and the node is active, setting IsChecked raises Checked or
                // Unchecked, and that handler writes the same value back to the view model.
                _expandButton!.IsChecked = ViewModel!.IsExpanded;
                IsExpanded = ViewModel!.IsExpanded;
            }
            if (e.PropertyName == nameof(ViewModel.IsDragOver))
            {
                IsDragOver = ViewModel!.IsDragOver;
            }
            if (e.PropertyName == nameof(ViewModel.HasChilds))
            {
                HasChilds = ViewModel!.HasChilds;
            }
        }

        private protected override void UpdateBounds(BoundsChangedEventArgs e)
        {
            base.UpdateBounds(e);

            if (e.IsSizeChanged)
            {
                // Position is handled by the base call; a size change here only resizes the root
                // border to the view model's Width and Height.
                _rootBorder!.Width = ViewModel!.Width;
                _rootBorder!.Height = ViewModel!.Height;
            }
        }

        private protected override void SyncPropertiesWithViewModel()
        {
            base.SyncPropertiesWithViewModel();

            // Header height is copied only here, not on later property changes.
            _contentHeaderBorder!.Height = ViewModel!.HeaderHeight;
            _rootBorder!.Width = ViewModel!.Width;
            _rootBorder!.Height = ViewModel!.Height;

            _expandButton!.IsChecked = ViewModel!.IsExpanded;
            IsExpanded = ViewModel!.IsExpanded;
            IsDragOver = ViewModel!.IsDragOver;
            HasChilds = ViewModel!.HasChilds;
        }

        /// <summary>
        /// The toggle handlers are the only places in this class that write the view model's
        /// IsExpanded.
        /// </summary>
        private void HandleExpandButtonChecked(object sender, RoutedEventArgs e)
        {
            ViewModel!.IsExpanded = true;
        }

        private void HandleExpandButtonUnchecked(object sender, RoutedEventArgs e)
        {
            ViewModel!.IsExpanded = false;
        }
    }
}
