using System;
using System.Collections.Generic;

namespace Web.Core
{
    /// <summary>
    /// Event data for one captured page interaction. Only EventType is set when the object is
    /// built; the other values stay null until assembly code fills them in.
    /// </summary>
    public class CatchEventArgs : EventArgs
    {
        // Type of the Catch event
        public EventType EventType { get; private set; }

        // Source URL of iframe where the element occurred (if applicable)
        public string URL { get; internal set; }

        // Full HTML of iframe where the element occurred (if applicable)
        public string FullHTML { get; internal set; }

        // ID of the UI Element related to this event
        public string ElementId { get; internal set; }

        // Class of the UI Element related to this event
        public string ElementClass { get; internal set; }

        // Name of the UI Element related to this event
        public string ElementName { get; internal set; }

        // Parameters of the Catched Event
        public Dictionary<string, string> Params;

        // XPath to this UI Element
        public string XPathToElement { get; internal set; }

        // Absolute xpath to the UI Element
        public string AbsoluteXPathToElement { get; internal set; }

        // Keys send
        public string Keys { get; internal set; }

        /// <summary>
        /// Internal so that only this assembly raises these events; EventType cannot change once it
        /// is set here.
        /// </summary>
        internal CatchEventArgs(EventType eventType)
        {
            // Params is a public field that nothing here initializes, so handlers must allow for
            // null.
            this.EventType = eventType;
        }
    }
}
