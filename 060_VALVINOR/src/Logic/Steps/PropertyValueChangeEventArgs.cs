using VALVINOR.XPath;

namespace VALVINOR.Logic.Steps
{
    public class PropertyValueChangeEventArgs : StepManipulationEventArgs
    {
        public AbstractStep Step { get; set; }

        public StepPropertyValue StepPropertyValue { get; set; }

        public object OldValue { get; set; }

        public string OldExpression { get; set; }

        public XPathSettings OldXPathSettings { get; set; }

        public object NewValue { get; set; }

        public string NewExpression { get; set; }

        public XPathSettings NewXPathSettings { get; set; }

        public override StepManipulationType ManipulationType => StepManipulationType.PropertyValueChanged;

        public override AbstractStep[] Steps => new[] { Step };
    }
}
