using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using VALVINOR.Core;

namespace VALVINOR.XPath
{
    /// <summary>
    /// One step of an XPath locator: a node name (possibly with an axis, e.g. "ancestor::*"), the
    /// attribute conditions on it and its position among matching siblings.
    /// </summary>
    [DataContract(Name = "XPathNode")]
    public class XPathNode : PropertyChangedCatcher
    {
        private string _name;
        private bool _isEnabled = true;
        private bool _isDescendant;

        public XPathNode()
        {
            Attributes = new ObservableCollection<XPathAttribute>();
            PositionAttribute = XPathAttribute.CreatePositionAttribute();
            Subscribe();
        }

        [DataMember]
        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value))
                {
                    RaisePropertyChanged(nameof(XPath));
                }
            }
        }

        /// <summary>
        /// A disabled node is left out of the locator; the next enabled node is then searched
        /// among all descendants ("//").
        /// </summary>
        [DataMember]
        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        /// <summary>
        /// Whether the step is written with "//", matching at any depth below the previous step.
        /// </summary>
        [DataMember]
        public bool IsDescendant
        {
            get => _isDescendant;
            set => SetProperty(ref _isDescendant, value);
        }

        [DataMember]
        public ObservableCollection<XPathAttribute> Attributes { get; private set; }

        /// <summary>
        /// The 1-based position among the siblings matching the node; written only when enabled.
        /// </summary>
        [DataMember]
        public XPathAttribute PositionAttribute { get; private set; }

        /// <summary>
        /// The step's text, e.g. Button[@Name = 'OK' and contains(@Class, 'btn')][2]. Enabled
        /// attributes are joined with "and" in one predicate, the position follows in its own.
        /// </summary>
        public string XPath
        {
            get
            {
                var builder = new StringBuilder(Name);

                var conditions = Attributes
                    .Where(attribute => attribute.IsEnabled && !attribute.IsPositionAttribute)
                    .Select(attribute => attribute.ToString())
                    .ToArray();

                if (conditions.Length > 0)
                {
                    builder.Append('[').Append(string.Join(" and ", conditions)).Append(']');
                }

                var position = PositionAttribute;
                if (position.IsEnabled && !string.IsNullOrWhiteSpace(position.Value))
                {
                    builder.Append('[').Append(position.IsCSharpExpression ? position.Build() : position.Value).Append(']');
                }

                return builder.ToString();
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Attributes ??= new ObservableCollection<XPathAttribute>();
            PositionAttribute ??= XPathAttribute.CreatePositionAttribute();
            Subscribe();
        }

        /// <summary>
        /// Raises XPath whenever an attribute is added, removed or edited.
        /// </summary>
        private void Subscribe()
        {
            Attributes.CollectionChanged += HandleAttributesChanged;

            foreach (var attribute in Attributes)
            {
                attribute.PropertyChanged += HandleAttributeChanged;
            }

            PositionAttribute.PropertyChanged += HandleAttributeChanged;
        }

        private void HandleAttributesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (XPathAttribute attribute in e.OldItems)
                {
                    attribute.PropertyChanged -= HandleAttributeChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (XPathAttribute attribute in e.NewItems)
                {
                    attribute.PropertyChanged += HandleAttributeChanged;
                }
            }

            RaisePropertyChanged(nameof(XPath));
        }

        private void HandleAttributeChanged(object sender, PropertyChangedEventArgs e) => RaisePropertyChanged(nameof(XPath));
    }
}
