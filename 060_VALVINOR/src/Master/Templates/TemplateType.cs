/*
 * Template kinds with fixed values Script = 0 and Project = 1, each named through LocalizedEnums
 * resources.
 */
using System.ComponentModel.DataAnnotations;

namespace VALVINOR.Master.Templates
{
    public enum TemplateType
    {
        /// <summary>
        /// The explicit values keep the numbers stable even if the members are reordered.
        /// </summary>
        [Display(Name = nameof(VALVINOR.Properties.LocalizedEnums.TemplateType_Script), ResourceType = typeof(VALVINOR.Properties.LocalizedEnums))]
        Script = 0,

        [Display(Name = nameof(VALVINOR.Properties.LocalizedEnums.TemplateType_Project), ResourceType = typeof(VALVINOR.Properties.LocalizedEnums))]
        Project = 1
    }
}
