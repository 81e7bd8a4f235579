/*
 * Declares the vertical alignment choices for a cell within the shared partial XLEnums class, with
 * localized display labels taken from Resources properties.
 */
using System.ComponentModel.DataAnnotations;
using ExcelCellProperties.Properties;
using Properties = ExcelCellProperties.Properties;

namespace ExcelCellProperties;
public static partial class XLEnums
{
    /// <summary>
    /// Specifies where text is vertically position within a cell.
    /// </summary>
    public enum VerticalAlignment
    {
        /// <summary>
        /// None is set explicitly to -1, so the members after it still number from zero: Top is 0,
        /// Center 1, Bottom 2, Justify 3, Distributed 4 and NoChanges 5.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.VerticalAlignment_None))]
        None = -1,

        /// <summary>
        /// Top takes 0, the default value of this enum type, so an uninitialized VerticalAlignment
        /// field reads as Top, not None.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.VerticalAlignment_Top))]
        Top,

        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.VerticalAlignment_Center))]
        Center,

        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.VerticalAlignment_Bottom))]
        Bottom,

        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.VerticalAlignment_Justify))]
        Justify,

        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.VerticalAlignment_Distributed))]
        Distributed,

        /// <summary>
        /// Do not change, Excel really likes null.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.VerticalAlignment_NoChanges))]
        NoChanges
    }
}
