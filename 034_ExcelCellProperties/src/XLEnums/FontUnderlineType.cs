using System.ComponentModel.DataAnnotations;
using ExcelCellProperties.Properties;
using Properties = ExcelCellProperties.Properties;

namespace ExcelCellProperties;
public static partial class XLEnums
{
    /// <summary>
    /// Documents the underline type of font used
    /// </summary>
    public enum FontUnderlineType
    {
        /// <summary>
        /// No underline
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.FontUnderlineType_None))]
        None,

        /// <summary>
        /// Single Underline
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.FontUnderlineType_Single))]
        Single,

        /// <summary>
        /// Double Underline
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.FontUnderlineType_Double))]
        Double,

        /// <summary>
        /// Single Accounting
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.FontUnderlineType_SingleAccounting))]
        SingleAccounting,

        /// <summary>
        /// Double Accounting
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.FontUnderlineType_DoubleAccounting))]
        DoubleAccounting,

        /// <summary>
        /// Do not change, Excel really likes null.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = nameof(Resources.FontUnderlineType_NoChanges))]
        NoChanges
    }
}
