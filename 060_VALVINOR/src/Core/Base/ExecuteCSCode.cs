using System.Linq;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Runs C# statements over the script variables; a line "~Some.Namespace;" imports a
    /// namespace.
    /// </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_ExecuteCSCode_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_ExecuteCSCode_Description))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_ExecuteCSCode_Representation))]
    [LocalizablePath("Activities_Base")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class ExecuteCSCode : Activity
    {
        [LocalizableScreenName(nameof(LocalizedStrings.Activities_ExecuteCSCode_CSCode_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_ExecuteCSCode_CSCode_Description))]
        [IsRequired]
        public string CSCode { get; set; }

        public override void Execute(int? optionID)
        {
            var code = UserCSharpCodeParser.Parse(CSCode ?? string.Empty);
            Coder.ExecuteCode(code.TrimmedCSharpCode, Coder.DefaultNamespaces.Concat(code.ImportedNamespaces), Context);
        }
    }
}
