using System;
using Activities.Office.Excel.Helpers;
using Activities.Office.Excel.Properties;
using VALVINOR.Core.Attributes;

namespace Activities.Office.Excel
{
    /// <summary>
    /// Renames a sheet in the workbook and writes the book back to its file only when the book asks
    /// to be saved.
    /// </summary>
    [LocalizableScreenName("Excel_RenameSheet_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_RenameSheet_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation("ExcelNPOI_RenameSheet_Representation", typeof(Resources))]
    [LocalizablePath("ExcelSheetActivity_Path", typeof(Resources))]
    [PathIndex(new[] { 60, 20, 10, 60 })]
    public class RenameSheet : ExcelActivityBase
    {
        /// <summary>
        /// Sheet old name.
        /// </summary>
        [LocalizableScreenName("RenameSheet_SheetName_ScreenName", typeof(Resources))]
        [LocalizableDescription("RenameSheet_SheetName_Description", typeof(Resources))]
        [IsRequired(true)]
        public VALVINOR.Core.CustomProperty.ExcelSheetSelector OldName { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_SheetName;

        /// <summary>
        /// Sheet new name.
        /// </summary>
        [LocalizableScreenName("Excel_NewName_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_NewName_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public string NewName { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_NewSheetName;

        /// <inheritdoc />
        public override void Execute(int? optionID)
        {
            var workbook = FileName.GetNpoiWorkbook(false);
            // The new name is checked first so that a rename never produces two sheets with the
            // same name; renaming a sheet to its own current name also fails here. NPOI compares
            // sheet names ignoring case.
            if (workbook.GetSheetIndex(NewName) >= 0)
            {
                throw new InvalidOperationException(Resources.Exception_WorksheetAlreadyExists);
            }

            int index = workbook.GetSheetIndex(OldName);
            if (index < 0)
            {
                throw new InvalidOperationException(string.Format(Resources.Excel_NoSheetError, (string)OldName));
            }

            workbook.SetSheetName(index, NewName);
            // Without a save the sheet is renamed only in the in-memory workbook.
            if (FileName.NeedSaveAfterWork)
            {
                ExcelHelper.WriteWorkbookToFile(workbook, FileName.PathToBook);
            }
        }

        /// <inheritdoc />
        protected override void ReadProps(Type type)
        {
            // Property defaults are built once per type and cached; the two name properties get a
            // null default so the sample text is not offered as a real value.
            Properties = _defaultProperties.GetOrAdd(type, t =>
            {
                var pInfos = t.GetProperties();
                var props = new System.Collections.Generic.List<VALVINOR.Core.Property>(pInfos.Length);
                foreach (var pInfo in pInfos)
                {
                    // Only properties with a public getter and a public setter are exposed as
                    // activity properties.
                    if (pInfo.CanRead && pInfo.CanWrite && pInfo.SetMethod.IsPublic && pInfo.GetMethod.IsPublic)
                    {
                        if (pInfo.Name == nameof(this.OldName) || pInfo.Name == nameof(this.NewName))
                        {
                            // by default this properties filled with placeholder sample
                            props.Add(new VALVINOR.Core.Property(pInfo, null));
                        }
                        else
                        {
                            props.Add(new VALVINOR.Core.Property(pInfo, pInfo.GetValue(this)));
                        }
                    }
                }

                return props.AsReadOnly();
            });
        }
    }
}
