using System;
using VALVINOR.XPath;

namespace VALVINOR.Logic.StepPropertyValues
{
    /// <summary>
    /// Raised by a StepPropertyValue when its value, expression or XPath is replaced; carries the
    /// old contents.
    /// </summary>
    public class StepPropertyValueEventArgs : EventArgs
    {
        internal StepPropertyValueEventArgs(StepPropertyValueChangeMode mode)
        {
            Mode = mode;
        }

        internal StepPropertyValueChangeMode Mode { get; }

        public StepPropertyValue StepPropertyValue { get; set; }

        public object OldValue { get; set; }

        public string OldExpression { get; set; }

        public XPathSettings OldXPathSettings { get; set; }

        public bool GlobalEvent { get; set; }
    }
}
