/*
 * Shows a step's representation as text in the template's main text block and a tooltip text
 * block. Both blocks are filled by two builders, each given this control and a hyperlink callback.
 * OnApplyTemplate finds the parts and sets up one subscription that refills both blocks whenever
 * Step or the current step's Representation changes, then records whether each came out empty.
 * Those empty flags control hover: when the main text is empty but the tooltip is not, entering or
 * leaving the parent panel opens or closes the tooltip. Hyperlink clicks from either builder come
 * out as HyperlinkClick.
 */
using System.Windows;
using System.Windows.Controls;
using VALVINOR.Logic;
using DynamicData.Binding;
using ReactiveUI;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System;
using System.Windows.Input;

namespace UI.Controls.Flowchart
{
    [TemplatePart(Name = TextBlockPartName, Type = typeof(TextBlock))]
    [TemplatePart(Name = ToolTipTextBlockPartName, Type = typeof(TextBlock))]
    public sealed class FlowchartStepRepresentation : Control
    {
        private const string TextBlockPartName = "PART_TextBlock";
        private const string ToolTipTextBlockPartName = "PART_ToolTipTextBlock";
        private TextBlock? _textBlock;
        private TextBlock? _toolTipTextBlock;
        /// <summary>
        /// Holds the subscription for the current template; it is replaced each time the template
        /// is applied.
        /// </summary>
        private CompositeDisposable _bindingsDisposables;
        private readonly PropertyValuePairRepresentationBuilder _propertyValuePairRepresentationBuilder;
        private readonly ToolTipRepresentationBuilder _toolTipRepresentationBuilder;

        public static readonly DependencyProperty StepProperty = DependencyProperty.Register(nameof(Step),
            typeof(AbstractStep),
            typeof(FlowchartStepRepresentation),
            new FrameworkPropertyMetadata(default(AbstractStep)));

        public static readonly DependencyProperty RepresentationProperty = DependencyProperty.Register(nameof(Representation),
            typeof(string),
            typeof(FlowchartStepRepresentation),
            new FrameworkPropertyMetadata(default(string)));

        /// <summary>
        /// Both empty flags start true, so the hover handlers do nothing before the first fill.
        /// </summary>
        public static readonly DependencyPropertyKey IsRepresentationEmptyPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsRepresentationEmpty),
            typeof(bool),
            typeof(FlowchartStepRepresentation),
            new FrameworkPropertyMetadata(true));

        public static readonly DependencyPropertyKey IsToolTipEmptyPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsToolTipEmpty),
            typeof(bool),
            typeof(FlowchartStepRepresentation),
            new FrameworkPropertyMetadata(true));

        public FlowchartStepRepresentation()
        {
            _bindingsDisposables = new CompositeDisposable();
            _propertyValuePairRepresentationBuilder = new PropertyValuePairRepresentationBuilder(this, HandleHyperlinkClick);
            _toolTipRepresentationBuilder = new ToolTipRepresentationBuilder(this, HandleHyperlinkClick);
        }

        public AbstractStep Step
        {
            get
            {
                return (AbstractStep)GetValue(StepProperty);
            }
            set
            {
                SetValue(StepProperty, value);
            }
        }

        public string? Representation
        {
            get
            {
                return (string?)GetValue(RepresentationProperty);
            }
            set
            {
                SetValue(RepresentationProperty, value);
            }
        }

        public bool IsRepresentationEmpty
        {
            get
            {
                return (bool)GetValue(IsRepresentationEmptyPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(IsRepresentationEmptyPropertyKey, value);
            }
        }

        public bool IsToolTipEmpty
        {
            get
            {
                return (bool)GetValue(IsToolTipEmptyPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(IsToolTipEmptyPropertyKey, value);
            }
        }

        /// <summary>
        /// Null until OnApplyTemplate finds the part, and stays null if the template has no part of
        /// that name.
        /// </summary>
        internal TextBlock? MainTextBlock
        {
            get
            {
                return _textBlock;
            }
        }

        internal TextBlock? ToolTipTextBlock
        {
            get
            {
                return _toolTipTextBlock;
            }
        }

        public event EventHandler<RoutedEventArgs>? HyperlinkClick;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _textBlock = (TextBlock?)GetTemplateChild(TextBlockPartName);
            _toolTipTextBlock = (TextBlock?)GetTemplateChild(ToolTipTextBlockPartName);

            // The previous subscription is disposed first, so only one pipeline stays alive when
            // the template is applied again.
            _bindingsDisposables?.Dispose();
            _bindingsDisposables = new CompositeDisposable();

            // Twiddle bits to bind to sub properties (properties of properties)
            this.WhenAnyValue(x => x.Step)
                .Where(step => step is not null)
                .Select(step => step.WhenPropertyChanged(x => x.Representation))
                .Switch()
                .WithLatestFrom(Observable.Return(this))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // A null Step is filtered out, so the last non-null step keeps driving the
                    // text. Switch drops the old step's Representation subscription when Step
                    // changes, and ObserveOn runs this refill on the UI thread, where the text
                    // blocks live. Item2 is this control, paired in by WithLatestFrom.
                    _propertyValuePairRepresentationBuilder.FillMainTextBlock();
                    x.Item2.IsRepresentationEmpty = x.Item2._propertyValuePairRepresentationBuilder.IsRepresentationEmpty;

                    _toolTipRepresentationBuilder.FillTooltipTextBlock();
                    x.Item2.IsToolTipEmpty = x.Item2._toolTipRepresentationBuilder.IsToolTipEmpty;
                })
                .DisposeWith(_bindingsDisposables);

            // Hover handlers are attached only if the parent is a Panel at the time the template
            // is applied.
            if (Parent is Panel p)
            {
                p.MouseEnter += HandleParentPanelMouseEnter;
                p.MouseLeave += HandleParentPanelMouseLeave;
            }
        }

        private void SetTooltipOpenState(bool isOpen)
        {
            // Only acts when the main text block's ToolTip is a ToolTip object; other tooltip
            // content is not opened or closed here.
            if (_textBlock is not null
                && _textBlock.ToolTip is ToolTip tooltip)
            {
                tooltip.IsOpen = isOpen;
            }
        }

        private void HandleHyperlinkClick(object? sender, RoutedEventArgs e)
        {
            // Re-raises the event with the sender and arguments the builder passed in.
            HyperlinkClick?.Invoke(sender, e);
        }

        private void HandleParentPanelMouseEnter(object sender, MouseEventArgs e)
        {
            // Hover opens the tooltip only when the main text is empty and the tooltip has
            // content, for example IsRepresentationEmpty true and IsToolTipEmpty false. Any other
            // combination returns.
            if (!IsRepresentationEmpty
                || IsToolTipEmpty)
            {
                return;
            }

            SetTooltipOpenState(true);
        }

        private void HandleParentPanelMouseLeave(object sender, MouseEventArgs e)
        {
            if (!IsRepresentationEmpty
                || IsToolTipEmpty)
            {
                return;
            }

            SetTooltipOpenState(false);
        }
    }
}
