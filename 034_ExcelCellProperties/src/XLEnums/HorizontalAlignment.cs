/*
 * Declares the horizontal alignment choices for a cell inside the shared partial XLEnums class.
 * Each member carries a Display attribute whose Name is looked up as a property of the Resources
 * class, so a UI can show a localized label.
 */
using System.ComponentModel.DataAnnotations;
using ExcelCellProperties.Properties;
using Properties = ExcelCellProperties.Properties;

namespace ExcelCellProperties;
public static partial class XLEnums
{
    /// <summary>
    /// Members take implicit values from zero in declaration order, so General is 0 and NoChanges
    /// is 8; inserting or reordering members shifts every later value.
    /// </summary>
    public enum HorizontalAlignment
    {
        /// <summary>
        /// Use the default alignment
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.HorizontalAlignment_General))]
        General,

        /// <summary>
        /// Each Name is a nameof expression, so renaming the resource property without updating
        /// this argument fails to compile rather than silently showing a wrong label.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.HorizontalAlignment_Left))]
        Left,

        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.HorizontalAlignment_Center))]
        Center,

        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.HorizontalAlignment_Right))]
        Right,

        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.HorizontalAlignment_Justify))]
        Justify,

        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.HorizontalAlignment_Fill))]
        Fill,

        /// <remarks>is only supported by the <a href="http://go.microsoft.com/fwlink/?LinkId=283938&clcid=0x409">Open XML file format</a>(XLSX)</remarks>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.HorizontalAlignment_CenterSelection))]
        CenterSelection,

        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.HorizontalAlignment_Distributed))]
        Distributed,

        /// <summary>
        /// Do not change, Excel really likes null.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.HorizontalAlignment_NoChanges))]
        NoChanges
    }
}
