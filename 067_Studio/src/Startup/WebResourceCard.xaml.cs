/*
 * A clickable card that shows an image, a title, a description and a web link, each held in a
 * dependency property. Its own XAML binds to these through a DataContext that points at the card
 * itself. A left click opens the link.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.Helpers;

namespace Studio.Startup
{
    /// <summary>
    /// Interaction logic for WebResourceCard.xaml
    /// </summary>
    public partial class WebResourceCard : UserControl
    {
        /// <summary>
        /// Typed as object, so any content can be placed in the image slot. All four properties
        /// default to null.
        /// </summary>
        public static readonly DependencyProperty ImageContentProperty =
            DependencyProperty.Register("ImageContent", typeof(object), typeof(WebResourceCard), new FrameworkPropertyMetadata(null));

        public object ImageContent
        {
            get { return GetValue(ImageContentProperty); }
            set { SetValue(ImageContentProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(WebResourceCard), new FrameworkPropertyMetadata(null));

        public string Title
        {
            // The "as" cast returns null if a value of another type was stored.
            get { return GetValue(TitleProperty) as string; }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(WebResourceCard), new FrameworkPropertyMetadata(null));

        public string Description
        {
            get { return GetValue(DescriptionProperty) as string; }
            set { SetValue(DescriptionProperty, value); }
        }

        public static readonly DependencyProperty WebReferenceProperty =
            DependencyProperty.Register("WebReference", typeof(string), typeof(WebResourceCard), new FrameworkPropertyMetadata(null));

        public string WebReference
        {
            get { return GetValue(WebReferenceProperty) as string; }
            set { SetValue(WebReferenceProperty, value); }
        }

        public WebResourceCard()
        {
            this.InitializeComponent();
            // Because DataContext is the card, a binding that a parent sets on one of these
            // properties without an explicit source resolves against the card rather than the
            // parent's data.
            this.DataContext = this;
        }

        private void Card_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click is marked handled before the check, so it does not bubble up even when
            // there is no link.
            e.Handled = true;

            // A null, empty or whitespace link makes the click do nothing.
            if (string.IsNullOrWhiteSpace(this.WebReference))
            {
                return;
            }

            VALVINOR.Engine.Helper.ProcessHelper.StartAndDispose(this.WebReference);
        }
    }
}
