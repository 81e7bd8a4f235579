/*
 * Defines three auto-close choices (None, AfterScript and AfterProject), each with a Display name
 * taken from the LocalizedEnums resources.
 */
using System.ComponentModel.DataAnnotations;

namespace VALVINOR.Enums
{
    public enum AutoCloseMode
    {
        /// <summary>
        /// nameof gives the key "AutoCloseMode_None", which DisplayAttribute looks up as a property
        /// on LocalizedEnums.
        /// </summary>
        [Display(Name = nameof(VALVINOR.Properties.LocalizedEnums.AutoCloseMode_None), ResourceType = typeof(VALVINOR.Properties.LocalizedEnums))]
        None,

        [Display(Name = nameof(VALVINOR.Properties.LocalizedEnums.AutoCloseMode_AfterScript), ResourceType = typeof(VALVINOR.Properties.LocalizedEnums))]
        AfterScript,

        [Display(Name = nameof(VALVINOR.Properties.LocalizedEnums.AutoCloseMode_AfterProject), ResourceType = typeof(VALVINOR.Properties.LocalizedEnums))]
        AfterProject
    }
}
