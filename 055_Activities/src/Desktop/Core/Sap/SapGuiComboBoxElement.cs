/*
 * Wraps an SAP GUI combo box. The constructor copies every entry into a read-only list of
 * key/value pairs once, while SelectedEntry and GetText read the live control on each call.
 * SelectEntry sets the control's key and turns one specific COM failure into KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.InteropServices;

using Activities.Desktop.Core.Sap;
using sapfewse;

namespace Activities.Desktop.Core.Sap
{
    public class SapGuiComboBoxElement : SapGuiVComponentElement
    {
        private readonly GuiComboBox _guiComboBox;

        public SapGuiComboBoxElement(GuiComboBox guiComboBox)
            : base(guiComboBox)
        {
            _guiComboBox = guiComboBox ?? throw new ArgumentNullException(nameof(guiComboBox));
            // Entries is a snapshot taken here, so entries that appear in the control later are
            // not seen through it.
            var entries = new List<KeyValuePair<string, string>>(_guiComboBox.Entries.Count);
            foreach (GuiComboBoxEntry entry in _guiComboBox.Entries)
            {
                entries.Add(CreatePairFromEntry(entry));
            }

            Entries = entries.AsReadOnly();
        }

        public ReadOnlyCollection<KeyValuePair<string, string>> Entries { get; }

        public KeyValuePair<string, string> SelectedEntry => CreatePairFromEntry(_guiComboBox.CurListBoxEntry);

        public void SelectEntry(string entryKey)
        {
            try
            {
                // Selection goes through the Key property, so entryKey must be an entry's key, not
                // its displayed value.
                _guiComboBox.Key = entryKey;
            }
            catch (TargetInvocationException e) when (e.InnerException is COMException com && com.ErrorCode == 613)
            {
                // Only a COMException with ErrorCode 613 that arrives wrapped in
                // TargetInvocationException is translated; any other failure propagates unchanged.
                throw new KeyNotFoundException(string.Format(Activities.SAP.Properties.Resources.Exception_ComboBoxEntryNotFound_Format, entryKey));

            }
        }

        public override string GetText()
        {
            // Value wins when it has text; for example, an entry with empty Value and Key "K1"
            // yields "K1".
            if (!string.IsNullOrEmpty(_guiComboBox.Value))
            {
                return _guiComboBox.Value;
            }
            //fallback to key value stil GetText is null or empty
            return _guiComboBox.Key;
        }

        private static KeyValuePair<string, string> CreatePairFromEntry(GuiComboBoxEntry entry)
        {
            return KeyValuePair.Create(entry.Key, entry.Value);
        }
    }
}
