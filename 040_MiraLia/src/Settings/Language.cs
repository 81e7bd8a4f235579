/*
 * Lists the selectable interface languages. Each value is a Windows culture LCID, and each display
 * name comes from resources.
 */
using System.ComponentModel.DataAnnotations;
using MiraLia.Properties;

namespace MiraLia.Settings;

public enum Language
{
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Language_English))]
    English = 1033,

    /// <summary>
    /// 25 is the LCID of neutral Russian, not ru-RU, so it matches only after the parent walk.
    /// </summary>
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Language_Russian))]
    Russian = 25,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Language_Espanol))]
    Espanol = 1034,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.Language_PortugueseBrazil))]
    PortugueseBrazil = 1046
}
