using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using VALVINOR.Core;
using VALVINOR.XPath.Enums;

namespace VALVINOR.XPath
{
    /// <summary>
    /// An element locator as an editable list of XPath steps, with an optional screenshot of the
    /// element it was recorded from.
    /// </summary>
    [DataContract(Name = "XPathSettings")]
    public partial class XPathSettings : PropertyChangedCatcher
    {
        private static readonly (string Name, XPathAttributeOperator Operator)[] _functions =
        {
            ("contains", XPathAttributeOperator.Contains),
            ("starts-with", XPathAttributeOperator.StartsWith),
            ("ends-with", XPathAttributeOperator.EndsWith),
        };

        public XPathSettings()
        {
            Nodes = new ObservableCollection<XPathNode>();
            Subscribe();
        }

        [DataMember]
        public ObservableCollection<XPathNode> Nodes { get; private set; }

        [DataMember]
        public string ScreenShotBase64 { get; private set; }

        /// <summary>
        /// True when no node is enabled, so the locator would be empty.
        /// </summary>
        public bool IsEmpty => !Nodes.Any(node => node.IsEnabled);

        /// <summary>
        /// The locator built from the enabled nodes, e.g. /Window[@Name = 'Calc']/Button[2]. A step
        /// after disabled nodes is written with "//".
        /// </summary>
        public string XPath
        {
            get
            {
                var builder = new StringBuilder();
                var skipped = false;

                foreach (var node in Nodes)
                {
                    if (!node.IsEnabled)
                    {
                        skipped = true;
                        continue;
                    }

                    builder.Append(skipped || node.IsDescendant ? "//" : "/").Append(node.XPath);
                    skipped = false;
                }

                return builder.ToString();
            }
        }

        public void SetScreenShotBase64(string screenShotBase64)
        {
            ScreenShotBase64 = screenShotBase64;
            RaisePropertyChanged(nameof(ScreenShotBase64));
        }

        public void AddNode(XPathNode node)
        {
            ArgumentNullException.ThrowIfNull(node);

            Nodes.Add(node);
        }

        /// <summary>
        /// A deep copy: editing the copy's nodes or attributes leaves this instance unchanged.
        /// </summary>
        public XPathSettings Clone()
        {
            var serializer = new DataContractSerializer(typeof(XPathSettings));

            using var stream = new MemoryStream();
            serializer.WriteObject(stream, this);
            stream.Position = 0;

            return (XPathSettings)serializer.ReadObject(stream)!;
        }

        /// <summary>
        /// Parses an XPath such as /Window[@Name='Calc']//Button[starts-with(@Id, 'b') and
        /// not(contains(@Class, 'x'))][2]. Attribute values keep their quotes. Returns null for an
        /// empty text; for text that does not parse, returns settings without nodes and describes
        /// the problem in errors, which is null on success.
        /// </summary>
        public static XPathSettings TryParse(string xpath, out string errors)
        {
            errors = null;

            if (string.IsNullOrWhiteSpace(xpath))
            {
                errors = "The XPath is empty.";
                return null;
            }

            var settings = new XPathSettings();
            var text = xpath.Trim();
            var position = 0;

            while (position < text.Length)
            {
                var isDescendant = false;

                if (text[position] == '/')
                {
                    position++;

                    if (position < text.Length && text[position] == '/')
                    {
                        isDescendant = true;
                        position++;
                    }
                }
                else if (settings.Nodes.Count > 0)
                {
                    errors = $"'/' expected at position {position}.";
                    return new XPathSettings();
                }

                var nameStart = position;
                while (position < text.Length && text[position] != '[' && text[position] != '/')
                {
                    position++;
                }

                var node = new XPathNode
                {
                    Name = text[nameStart..position].Trim(),
                    IsDescendant = isDescendant
                };

                if (node.Name.Length == 0)
                {
                    errors = $"Node name expected at position {nameStart}.";
                    return new XPathSettings();
                }

                while (position < text.Length && text[position] == '[')
                {
                    var end = FindClosing(text, position);
                    if (end < 0)
                    {
                        errors = $"'[' at position {position} is not closed.";
                        return new XPathSettings();
                    }

                    var predicate = text[(position + 1)..end].Trim();
                    position = end + 1;

                    if (!TryParsePredicate(node, predicate))
                    {
                        errors = $"Unsupported condition '{predicate}' in node '{node.Name}'.";
                        return new XPathSettings();
                    }
                }

                if (position < text.Length && text[position] != '/')
                {
                    errors = $"'/' expected at position {position}.";
                    return new XPathSettings();
                }

                settings.Nodes.Add(node);
            }

            return settings;
        }

        /// <summary>
        /// A number sets the position; otherwise each "and"-joined condition becomes an attribute.
        /// </summary>
        private static bool TryParsePredicate(XPathNode node, string predicate)
        {
            if (int.TryParse(predicate, out _))
            {
                node.PositionAttribute.Value = predicate;
                node.PositionAttribute.IsEnabled = true;
                return true;
            }

            var attributes = new List<XPathAttribute>();

            foreach (var condition in SplitTopLevel(predicate, " and "))
            {
                var attribute = ParseCondition(condition.Trim());
                if (attribute is null)
                {
                    return false;
                }

                attributes.Add(attribute);
            }

            foreach (var attribute in attributes)
            {
                node.Attributes.Add(attribute);
            }

            return attributes.Count > 0;
        }

        /// <summary>
        /// Reads "@name = value", "@name != value", "fn(@name, value)" for contains, starts-with and
        /// ends-with, or "not(contains(@name, value))". A name without "@" (e.g. text()) is kept as
        /// written.
        /// </summary>
        private static XPathAttribute ParseCondition(string condition)
        {
            if (condition.StartsWith("not(", StringComparison.Ordinal) && condition.EndsWith(')') && FindClosing(condition, 3) == condition.Length - 1)
            {
                var inner = ParseCondition(condition[4..^1].Trim());
                if (inner?.Operator != XPathAttributeOperator.Contains)
                {
                    return null;
                }

                inner.Operator = XPathAttributeOperator.NotContains;
                return inner;
            }

            foreach (var (name, @operator) in _functions)
            {
                if (!condition.StartsWith(name + "(", StringComparison.Ordinal) || FindClosing(condition, name.Length) != condition.Length - 1)
                {
                    continue;
                }

                var arguments = SplitTopLevel(condition[(name.Length + 1)..^1], ",");
                if (arguments.Count != 2)
                {
                    return null;
                }

                return CreateAttribute(arguments[0], @operator, arguments[1]);
            }

            var operatorIndex = IndexOfTopLevel(condition, '=');
            if (operatorIndex <= 0)
            {
                return null;
            }

            return condition[operatorIndex - 1] == '!'
                ? CreateAttribute(condition[..(operatorIndex - 1)], XPathAttributeOperator.NotEqual, condition[(operatorIndex + 1)..])
                : CreateAttribute(condition[..operatorIndex], XPathAttributeOperator.Equal, condition[(operatorIndex + 1)..]);
        }

        private static XPathAttribute CreateAttribute(string name, XPathAttributeOperator @operator, string value)
        {
            name = name.Trim();
            value = value.Trim();

            if (name.StartsWith('@'))
            {
                name = name[1..].Trim();
            }

            if (name.Length == 0 || value.Length == 0)
            {
                return null;
            }

            return new XPathAttribute(name) { Operator = @operator, Value = value };
        }

        /// <summary>
        /// Index of the bracket closing the one at start, skipping quoted text and nested brackets;
        /// -1 when it is not closed.
        /// </summary>
        private static int FindClosing(string text, int start)
        {
            var depth = 0;
            char quote = '\0';

            for (var i = start; i < text.Length; i++)
            {
                var c = text[i];

                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c is '\'' or '"')
                {
                    quote = c;
                }
                else if (c is '[' or '(' or '{')
                {
                    depth++;
                }
                else if (c is ']' or ')' or '}')
                {
                    depth--;
                    if (depth == 0)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Splits at the separator where it stands outside quotes and brackets.
        /// </summary>
        private static List<string> SplitTopLevel(string text, string separator)
        {
            var parts = new List<string>();
            var depth = 0;
            var start = 0;
            char quote = '\0';

            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];

                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c is '\'' or '"')
                {
                    quote = c;
                }
                else if (c is '[' or '(' or '{')
                {
                    depth++;
                }
                else if (c is ']' or ')' or '}')
                {
                    depth--;
                }
                else if (depth == 0 && string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0)
                {
                    parts.Add(text[start..i]);
                    i += separator.Length - 1;
                    start = i + 1;
                }
            }

            parts.Add(text[start..]);
            return parts;
        }

        private static int IndexOfTopLevel(string text, char value)
        {
            var parts = SplitTopLevel(text, value.ToString());
            return parts.Count > 1 ? parts[0].Length : -1;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Nodes ??= new ObservableCollection<XPathNode>();
            Subscribe();
        }

        /// <summary>
        /// Raises XPath and IsEmpty whenever a node is added, removed or edited.
        /// </summary>
        private void Subscribe()
        {
            Nodes.CollectionChanged += HandleNodesChanged;

            foreach (var node in Nodes)
            {
                node.PropertyChanged += HandleNodeChanged;
            }
        }

        private void HandleNodesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (XPathNode node in e.OldItems)
                {
                    node.PropertyChanged -= HandleNodeChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (XPathNode node in e.NewItems)
                {
                    node.PropertyChanged += HandleNodeChanged;
                }
            }

            RaiseLocatorChanged();
        }

        private void HandleNodeChanged(object sender, PropertyChangedEventArgs e) => RaiseLocatorChanged();

        private void RaiseLocatorChanged()
        {
            RaisePropertyChanged(nameof(XPath));
            RaisePropertyChanged(nameof(IsEmpty));
        }
    }
}
