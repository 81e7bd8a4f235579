using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALVINOR.Core;
using VALVINOR.Properties;

namespace VALVINOR.Logic
{
    /// <summary>
    /// A text note between script steps; it is not run.
    /// </summary>
    [DataContract(IsReference = true)]
    public class CommentStep : AbstractStep
    {
        private string _text = LocalizedStrings.CommentStep_Text_DefaultValue;
        private bool _isCollapsed;

        [DataMember]
        public string Text
        {
            get => _text;
            set { if (string.Equals(_text, value)) return; _text = value; RaisePropertyChanged(nameof(Text)); RaisePropertyChanged(nameof(Title)); }
        }

        [DataMember]
        public bool IsCollapsed
        {
            get => _isCollapsed;
            set { if (_isCollapsed == value) return; _isCollapsed = value; RaisePropertyChanged(nameof(IsCollapsed)); }
        }

        public override IReadOnlyList<Property> Properties => Array.Empty<Property>();

        public override string Title => Text;

        public override bool IsExecutable => false;

        public override bool CanHaveBreakPoint => false;

        public override void SetSettingValue(string settingName, object value, bool globalEvent = true)
        {
            var property = GetType().GetProperty(settingName) ?? throw new ArgumentException(settingName, nameof(settingName));
            property.SetValue(this, value);
        }
    }
}
