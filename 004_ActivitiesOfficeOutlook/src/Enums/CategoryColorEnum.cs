/*
 * Defines 26 category colors, numbered 0 through 25 with no gaps, each carrying a localized
 * display name. The Display attribute's ResourceType and Name point at a static property on
 * Resources, and nameof ties each name to that property at compile time, so renaming a resource
 * without updating it here fails the build.
 */
using System.ComponentModel.DataAnnotations;
using Activities.Office.Outlook.Properties;

namespace Activities.Office.Outlook.Enums;

/// <summary>
/// Values are explicit, so each name keeps its number if members are reordered. Casting any int
/// outside 0 to 25 still yields a value of this type, but that value has no member name and no
/// Display attribute.
/// </summary>
public enum CategoryColorEnum
{
    /// <summary>
    /// Zero is the type's default, so an unset field or default(CategoryColorEnum) reads as no
    /// color.
    /// </summary>
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorNone))]
    CategoryColorNone = 0,

    /// <summary>
    /// Values 1 to 10 are base colors whose dark forms sit 15 higher, in the same order: Red 1
    /// pairs with DarkRed 16, and Maroon 10 pairs with DarkMaroon 25.
    /// </summary>
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorRed))]
    CategoryColorRed = 1,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorOrange))]
    CategoryColorOrange = 2,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorPeach))]
    CategoryColorPeach = 3,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorYellow))]
    CategoryColorYellow = 4,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorGreen))]
    CategoryColorGreen = 5,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorTeal))]
    CategoryColorTeal = 6,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorOlive))]
    CategoryColorOlive = 7,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorBlue))]
    CategoryColorBlue = 8,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorPurple))]
    CategoryColorPurple = 9,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorMaroon))]
    CategoryColorMaroon = 10,

    /// <summary>
    /// Values 11 to 15 are the steel, gray and black shades, which have no partner 15 higher.
    /// </summary>
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorSteel))]
    CategoryColorSteel = 11,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkSteel))]
    CategoryColorDarkSteel = 12,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorGray))]
    CategoryColorGray = 13,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkGray))]
    CategoryColorDarkGray = 14,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorBlack))]
    CategoryColorBlack = 15,

    /// <summary>
    /// Dark variants start here, and subtracting 15 gives the matching base color; for example,
    /// DarkBlue 23 minus 15 is Blue 8.
    /// </summary>
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkRed))]
    CategoryColorDarkRed = 16,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkOrange))]
    CategoryColorDarkOrange = 17,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkPeach))]
    CategoryColorDarkPeach = 18,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkYellow))]
    CategoryColorDarkYellow = 19,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkGreen))]
    CategoryColorDarkGreen = 20,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkTeal))]
    CategoryColorDarkTeal = 21,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkOlive))]
    CategoryColorDarkOlive = 22,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkBlue))]
    CategoryColorDarkBlue = 23,

    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkPurple))]
    CategoryColorDarkPurple = 24,

    /// <summary>
    /// DarkMaroon 25 is the highest value. A member added after it needs a matching Resources
    /// property, or the nameof in its Display attribute will not compile.
    /// </summary>
    [Display(ResourceType = typeof(Resources), Name = nameof(Resources.CategoryColorEnum_CategoryColorDarkMaroon))]
    CategoryColorDarkMaroon = 25
}
