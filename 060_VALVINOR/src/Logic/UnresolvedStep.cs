using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALVINOR.Core;
using VALVINOR.Properties;

namespace VALVINOR.Logic
{
    /// <summary>
    /// Stands in, after reading a script, for a step whose activity cannot be found, so the rest
    /// of the script (its children included) still loads (see FileSaver.TryRead). It is not run.
    /// </summary>
    [DataContract(IsReference = true)]
    public class UnresolvedStep : AbstractStep
    {
        public override IReadOnlyList<Property> Properties => Array.Empty<Property>();

        public override string Title => LocalizedStrings.UnresolvedStep_DescriptionError;

        public override bool IsExecutable => false;

        public override bool HaveErrors => true;

        public override void SetSettingValue(string settingName, object value, bool globalEvent = true)
        {
            throw new NotSupportedException(LocalizedStrings.UnresolvedStep_DescriptionError);
        }
    }
}
