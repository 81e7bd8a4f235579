/*
 * Pairs an attribute name with a string value that is computed only when Value is first read.
 */
using System;

namespace Activities.Desktop.Core
{
    internal class AutomationElementAttribute
    {
        private Lazy<string> _lazyValue;

        public string Name { get; }

        public string Value
        {
            get => _lazyValue.Value;
        }

        internal AutomationElementAttribute(string name, Func<string> valueGetFunction)
        {
            if (name == null)
                throw new NullReferenceException("Name у атрибута элемента не может быть пустым!");

            Name = name;
            // Lazy with the default constructor runs valueGetFunction at most once, on the first
            // Value read, and caches the result; an exception from the function is cached and
            // rethrown on later reads.
            _lazyValue = new Lazy<string>(valueGetFunction);
        }
    }
}
