using System;
using System.Linq;
using VALVINOR.Properties;

namespace VALVINOR.XPath
{
    public partial class XPathSettings
    {
        /// <summary>
        /// Widens the locator so it also finds the element at xpath (a second element of the same kind): the
        /// enabled nodes must have the same names step by step, else InvalidOperationException; an attribute
        /// the other locator lacks or gives another value is disabled, and so is a position that differs, or
        /// every position when keepPositions is false.
        /// </summary>
        public void ReconfigureByXPath(string xpath, bool keepPositions)
        {
            var nodes = Nodes.Where(node => node.IsEnabled).ToList();
            var other = TryParse(xpath, out var errors);
            if (errors != null || other.Nodes.Count != nodes.Count || nodes.Zip(other.Nodes).Any(pair => pair.First.Name != pair.Second.Name))
                throw new InvalidOperationException(LocalizedStrings.XPathSettings_ReconfigureByXPath_Error.Replace("{objectPath}", XPath));

            foreach (var (node, otherNode) in nodes.Zip(other.Nodes))
            {
                foreach (var attribute in node.Attributes.Where(attribute => !attribute.IsPositionAttribute))
                    if (!otherNode.Attributes.Any(o => o.Name == attribute.Name && o.Operator == attribute.Operator && o.Value == attribute.Value))
                        attribute.IsEnabled = false;

                if (!keepPositions || node.PositionAttribute.Value != otherNode.PositionAttribute.Value)
                    node.PositionAttribute.IsEnabled = false;
            }
        }
    }
}
