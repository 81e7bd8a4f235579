using System.ComponentModel.DataAnnotations;
using ExcelCellProperties.Properties;
using Properties = ExcelCellProperties.Properties;

namespace ExcelCellProperties;
public static partial class XLEnums
{
    /// <summary>
    /// Number format category for a cell. Values follow declaration order: General 0, Number 1,
    /// Date 2, Time 3, Percentage 4, Fraction 5, Text 6, NoChanges 7. Any stored or compared
    /// integer depends on this order, so add new categories just before NoChanges. Each Display
    /// attribute resolves its label from the Resources class by key, so renaming a resource entry
    /// breaks the label lookup.
    /// </summary>
    public enum NumberFormat
    {
        /// <summary>
        /// General format.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.NumberFormat_General))]
        General,

        /// <summary>
        /// Pre-defined number format.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.NumberFormat_Number))]
        Number,

        /// <summary>
        /// Pre-defined date format.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.NumberFormat_Date))]
        Date,

        /// <summary>
        /// Pre-defined time format.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.NumberFormat_Time))]
        Time,

        /// <summary>
        /// Pre-defined percentage format.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.NumberFormat_Percentage))]
        Percentage,

        /// <summary>
        /// Pre-defined fraction format.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.NumberFormat_Fraction))]
        Fraction,

        /// <summary>
        /// Pre-defined text format.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.NumberFormat_Text))]
        Text,

        /// <summary>
        /// Do not change, Excel really likes null/none.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.NumberFormat_NoChanges))]
        NoChanges,
    }
}
