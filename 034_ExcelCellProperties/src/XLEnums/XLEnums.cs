/*
 * Declares the option sets for cell formatting, and every enum here ends in a NoChanges member
 * that sits beside the real values. Most members carry a Display attribute whose Name is a
 * resource property name and whose ResourceType is Resources, so a DataAnnotations display-name
 * lookup returns the text from that resources class; nameof turns a missing resource entry into a
 * compile error.
 */
using ExcelCellProperties.Properties;
using System.ComponentModel.DataAnnotations;

namespace ExcelCellProperties;
public static partial class XLEnums
{
    /// <summary>
    /// Values follow declaration order, so default(BoolWithUnchange) is True (0), not NoChanges
    /// (2).
    /// </summary>
    public enum BoolWithUnchange
    {
        [Display(Name = nameof(Resources.BoolWithUnchange_True), ResourceType = typeof(Resources))]
        True,
        [Display(Name = nameof(Resources.BoolWithUnchange_False), ResourceType = typeof(Resources))]
        False,
        [Display(Name = nameof(Resources.BoolWithUnchange_NoChanges), ResourceType = typeof(Resources))]
        NoChanges
    }

    /// <summary>
    /// Unlike the other enums here, these members carry no Display attribute, so a display-name
    /// lookup finds no resource text for them.
    /// </summary>
    public enum BorderDiagonal
    {
        None,
        Backward,
        Forward,
        Both,
        NoChanges
    }

    public enum BorderStyle
    {
        [Display(Name = nameof(Resources.BorderStyle_Continuous), ResourceType = typeof(Resources))]
        Continuous,

        [Display(Name = nameof(Resources.BorderStyle_Dash), ResourceType = typeof(Resources))]
        Dash,

        [Display(Name = nameof(Resources.BorderStyle_DashDot), ResourceType = typeof(Resources))]
        DashDot,

        [Display(Name = nameof(Resources.BorderStyle_DashDotDot), ResourceType = typeof(Resources))]
        DashDotDot,

        [Display(Name = nameof(Resources.BorderStyle_Dot), ResourceType = typeof(Resources))]
        Dot,

        [Display(Name = nameof(Resources.BorderStyle_Double), ResourceType = typeof(Resources))]
        Double,

        [Display(Name = nameof(Resources.BorderStyle_LineStyleNone), ResourceType = typeof(Resources))]
        LineStyleNone,

        [Display(Name = nameof(Resources.BorderStyle_SlantDashDot), ResourceType = typeof(Resources))]
        SlantDashDot,

        /// <summary>
        /// NoChanges is value 8 here; inserting a member above it renumbers it and every later
        /// value.
        /// </summary>
        [Display(Name = nameof(Resources.BorderStyle_NoChanges), ResourceType = typeof(Resources))]
        NoChanges
    }

    public enum BorderWeight
    {
        [Display(Name = nameof(Resources.BorderWeight_None), ResourceType = typeof(Resources))]
        None,
        [Display(Name = nameof(Resources.BorderWeight_Hairline), ResourceType = typeof(Resources))]
        Hairline,
        [Display(Name = nameof(Resources.BorderWeight_Thin), ResourceType = typeof(Resources))]
        Thin,
        [Display(Name = nameof(Resources.BorderWeight_Medium), ResourceType = typeof(Resources))]
        Medium,
        [Display(Name = nameof(Resources.BorderWeight_Thick), ResourceType = typeof(Resources))]
        Thick,
        /// <summary>
        /// NoChanges is 5, after Thick at 4, so a numeric test such as weight &gt; Thin also
        /// matches NoChanges.
        /// </summary>
        [Display(Name = nameof(Resources.BorderWeight_NoChanges), ResourceType = typeof(Resources))]
        NoChanges
    }
}
