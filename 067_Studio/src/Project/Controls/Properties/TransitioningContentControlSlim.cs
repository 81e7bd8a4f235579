using System;
using System.Windows;
using System.Windows.Controls;


namespace Studio.Project.Controls.Properties
{
    /// <summary>
    /// Despite the name, no transition runs: new content goes straight into the presenter. Content
    /// that implements IDisposable is disposed once it is replaced, so an object must not be set as
    /// Content again after it has been swapped out.
    /// </summary>
    [TemplatePart(Name = "PART_Container", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_PreviousImageSite",Type = typeof(Image))]
    [TemplatePart(Name = "PART_CurrentContentPresentationSite", Type = typeof(ContentPresenter))]
    [TemplateVisualState(GroupName = PresentationGroup, Name = NormalState)]
    public class TransitioningContentControlSlim : ContentControl
    {
        internal static bool OverrideDpi = false;

        private const string PresentationGroup = @"PresentationStates";
        private const string NormalState = @"Normal";

        private Grid _container;
        private ContentPresenter _currentContentPresentationSite;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransitioningContentControlSlim" /> class.
        /// </summary>
        public TransitioningContentControlSlim()
        {
            // The default style has to supply a template with the parts named above, or
            // OnApplyTemplate throws.
            base.DefaultStyleKey = typeof(TransitioningContentControlSlim);
        }



        /// <summary>
        /// This is registered as an attached property named "Duration" but used through an instance
        /// property. It defaults to zero.
        /// </summary>
        public static readonly DependencyProperty TransitionDurationProperty = DependencyProperty.RegisterAttached("Duration", typeof(TimeSpan), typeof(TransitioningContentControlSlim), new PropertyMetadata(TimeSpan.FromSeconds(0.0)));

        /// <summary>
        /// Gets or sets a value indicating how long the transition out / in state will last.
        /// </summary>
        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(TransitionDurationProperty); }
            set { SetValue(TransitionDurationProperty, value); }
        }



        /// <summary>
        /// When overridden in a derived class, is invoked 
        /// whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. 
        /// In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The part must actually be a Grid. Any other FrameworkElement makes the cast null and
            // throws.
            _container = GetTemplateChild("PART_Container") as Grid;
            if (null == _container)
            {
                throw new ArgumentException("PART_Container not found.");
            }
            _currentContentPresentationSite = GetTemplateChild("PART_CurrentContentPresentationSite") as ContentPresenter;
            if (null == _currentContentPresentationSite)
            {
                throw new ArgumentException("PART_CurrentContentPresentationSite not found.");
            }
            // Content assigned before the template was applied never reached the presenter, so it
            // is copied over here.
            _currentContentPresentationSite.Content = base.Content;

            VisualStateManager.GoToState(this, NormalState, false);
        }

        /// <summary>
        /// Invoked when the <see cref="P:System.Windows.Controls.ContentControl.Content" /> property changes.
        /// </summary>
        /// <param name="oldContent">The old value of the <see cref="P:System.Windows.Controls.ContentControl.Content" /> property.</param>
        /// <param name="newContent">The new value of the <see cref="P:System.Windows.Controls.ContentControl.Content" /> property.</param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // The presenter switches to the new content before the old content is disposed.
            // Disposal still happens when no template has been applied.
            QueueTransition(newContent);
            if (oldContent is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

		private void QueueTransition(object newContent)
		{
			// Before OnApplyTemplate there is no presenter. The content is picked up later, when
			// the template is applied.
			if (_currentContentPresentationSite == null)
			{
				return;
			}

			_currentContentPresentationSite.Content = newContent;
		}
	}
}
