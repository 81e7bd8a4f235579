/*
 * Deletes or renames a named range in the workbook that ExcelVariable holds; option 0 and option 1
 * match the two localized option entries. NewName appears only under option 1 because of its
 * Options(1) attribute. Execute checks the inputs and then passes the interop workbook, RangeName
 * and NewName to ExcelHelper.RangeNameRenameOrDelete. The option ID is never forwarded, so the
 * helper sees only the two names. GetRepresentation maps the same option IDs to their display
 * text.
 */
namespace Activities.Office.InteropExcel
{
    using VALVINOR.Core.Attributes;
    using System;
    using Abstracts;
    using Helpers;
    using Properties;
    using PropertyException = VALVINOR.PropertyException;
    using ActivityRes = Properties.Resources;

    [LocalizableScreenName(nameof(ActivityRes.DeleteOrRenameRange_ScreenName), typeof(Properties.Resources))]
    [LocalizableDescription(nameof(ActivityRes.DeleteOrRenameRange_Description), typeof(Properties.Resources))]
    [LocalizableOptionList(typeof(Properties.Resources), new[] { nameof(ActivityRes.DeleteOrRenameRange_Option0), nameof(ActivityRes.DeleteOrRenameRange_Option1) })]
    [LocalizableOptionsDescriptions(typeof(Properties.Resources), new[]
    {
        nameof(ActivityRes.DeleteOrRenameRange_Option0_Description),
        nameof(ActivityRes.DeleteOrRenameRange_Option1_Description)
    })]
    [LocalizablePath(nameof(ActivityRes.InteropExcelRangesActivity_Path), typeof(Properties.Resources))]
    [Image(typeof(DeleteOrRenameRange), "Activities.Office.InteropExcel.Icons.range.svg")]
    [PathIndex(60, 30, 80, 80)]
    public class DeleteOrRenameRange : AbstractExcel
    {
        [LocalizableScreenName(nameof(ActivityRes.DeleteOrRenameRange_RangeName_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.DeleteOrRenameRange_RangeName_Description), typeof(Properties.Resources))]
        [IsRequired]
        public string RangeName { get; set; }

        [LocalizableScreenName(nameof(ActivityRes.DeleteOrRenameRange_NewName_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.DeleteOrRenameRange_NewName_Description), typeof(Properties.Resources))]
        [Options(1)]
        [IsRequired]
        public string NewName { get; set; }

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));

            // NewName is required only when option 1 is chosen, and an empty string is rejected as
            // well as null; under option 0 or a null option, whatever NewName holds goes to the
            // helper unchecked.
            if (optionID.HasValue && optionID.Value == 1 && string.IsNullOrEmpty(NewName))
                throw new ArgumentNullException(ActivityRes.DeleteOrRenameRange_Exception_NewNameIsNull);

            // RangeName gets no check here, even though it is marked IsRequired.
            ExcelHelper.RangeNameRenameOrDelete(ExcelVariable.GetInteropWorkbook(), RangeName, NewName);
        }

        // Option 0 or 1 picks its localized text; a null option or any other ID, such as 2, falls
        // through to an empty string.
        public override string GetRepresentation(int? optionID)
        {
            string resultStr;

            if (optionID.HasValue)
            {
                switch (optionID.Value)
                {
                    case 0:
                        resultStr = ActivityRes.DeleteOrRenameRange_Representation_Option0;
                        break;
                    case 1:
                        resultStr = ActivityRes.DeleteOrRenameRange_Representation_Option1;
                        break;
                    default:
                        resultStr = string.Empty;
                        break;
                }
            }
            else
            {
                resultStr = string.Empty;
            }

            return resultStr;
        }
    }
}
