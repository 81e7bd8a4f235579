/*
 * Wraps the SAP GUI status bar. It reads message type, text, id and number live and collects the
 * non-empty message parameters.
 */
using Activities.Desktop.Core.Sap;
using sapfewse;
using System;
using System.Collections.Generic;

namespace Activities.SAP.Core
{
    [Serializable]
    public class SapGuiStatusBarElement : SapGuiVComponentElement
    {
        private readonly GuiStatusbar _guiStatusbar;

        public SapGuiStatusBarElement(GuiStatusbar element) : base(element) => _guiStatusbar = element;

        public string MessageType => _guiStatusbar.MessageType;

        public string Text => _guiStatusbar.Text;

        public string MessageId => _guiStatusbar.MessageId;

        public string MessageNumber => _guiStatusbar.MessageNumber;

        public string[] GetMessageData()
        {
            List<string> message = new List<string>();
            var parameterCount = 8;
            // Parameters 0 to 7 are checked and empty ones are dropped, so positions shift. If
            // only parameters 0 and 2 are set, the array has two items and item 1 is parameter 2.
            for (int i = 0; i < parameterCount; i++)
            {
                if (!string.IsNullOrEmpty(_guiStatusbar.get_MessageParameter(i)))
                {
                    message.Add(_guiStatusbar.get_MessageParameter(i));
                }
            }
            return message.ToArray();
        }

    }
}
