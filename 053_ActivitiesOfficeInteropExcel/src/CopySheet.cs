/*
 * Copies the sheet chosen by NameList under NewSheetName, either inside the connected workbook or
 * into another existing Excel file, depending on the option. Execute and GetRepresentation branch
 * on CopySheetType. ReadProps replaces the base property scan so that NameList and NewSheetName
 * get no default value, while the other public read-write properties keep the value they hold on
 * the instance.
 */
using Activities.Office.InteropExcel.Abstracts;
using Activities.Office.InteropExcel.Enums;
using Activities.Office.InteropExcel.Helpers;
using Activities.Office.InteropExcel.Properties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Activities.Office.InteropExcel
{
    [ImageAttribute(typeof(CopySheet), "Activities.Office.InteropExcel.Icons.copy_sheet.svg")]
    [LocalizableScreenName("Excel_CopySheet_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_CopySheet_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableOptionsDescriptions(typeof(Resources), "CopySheet_Option0_Description", "CopySheet_Option1_Description")]
    [LocalizableOptionList(typeof(Resources), "CopySheet_Option0", "CopySheet_Option1")]
    [LocalizablePath("InteropExcelSheetActivity_Path", typeof(Resources))]
    [PathIndex(60, 30, 20, 30)]
    public class CopySheet : ExcelWithList
    {
        #region Properties

        [LocalizableScreenName("Excel_NewSheetName_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_NewSheetName_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired]
        public string NewSheetName { get; set; } = ExcelCellProperties.Properties.Resources.Excel_Sample_NewSheetName;

        /// <summary>
        /// Shown only for the SomeExcelFile option, and required on the other-file path.
        /// </summary>
        [LocalizableScreenName("CopySheet_ExcelDestinationPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("CopySheet_ExcelDestinationPath_Description", typeof(Resources))]
        [IsRequired]
        [Options((int)CopySheetType.SomeExcelFile)]
        [IsFilePathChooser(FileType.Excel, true)]
        public string ExcelDestinationPath { get; set; }

        #endregion

        #region Methods

        public override void Execute(int? optionID)
        {
            CodeContracts.Requires(ExcelVariable != null);
            CodeContracts.Requires(NewSheetName != null);

            // Only OneSheet selects the copy within the same workbook. Any other value, null
            // included, takes the other-file path.
            if (optionID == (int)CopySheetType.OneSheet)
            {
                ExcelHelper.CopySheet(ExcelVariable.GetInteropWorkbook().Application, NameList, NewSheetName);
            }
            else
            {
                CodeContracts.Requires(ExcelDestinationPath != null);
                // The destination must already exist. A missing file throws ArgumentException
                // before any Excel call is made.
                if (File.Exists(ExcelDestinationPath))
                {
                    ExcelHelper.CopySheetToOtherBook(ExcelVariable.GetInteropWorkbook().Application, ExcelDestinationPath, NameList, NewSheetName);
                }
                else
                {
                    throw new ArgumentException(Resources.Exception_FileNotFound);
                }
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            // Unlike Execute, a null or unknown option gives an empty representation here.
            return optionID switch
            {
                (int)CopySheetType.OneSheet => Resources.ExcelInterop_CopySheet_Representation,
                (int)CopySheetType.SomeExcelFile => Resources.CopySheet_Option1_Representation,
                _ => string.Empty,
            };
        }

        protected override void ReadProps(Type type)
        {
            // Property lists are cached per type through _defaultProperties.GetOrAdd, so the
            // factory reads default values from the instance that first builds the entry for that
            // type. Later instances reuse that list.
            Properties = _defaultProperties.GetOrAdd(type, t =>
            {
                var rawProperties = t.GetProperties();
                var properties = new List<Property>(rawProperties.Length);

                // Only properties with both a public getter and a public setter are kept.
                // Read-only properties, write-only properties and those with non-public accessors
                // are skipped.
                foreach (var prop in rawProperties.Where(x => x.CanRead && x.CanWrite && x.SetMethod.IsPublic && x.GetMethod.IsPublic))
                {
                    if (prop.Name == nameof(NameList) || prop.Name == nameof(NewSheetName))
                    {
                        // NameList and NewSheetName get a null default instead of the instance
                        // value, so the chosen sheet and the sample sheet name are not stored as
                        // defaults.
                        properties.Add(new Property(prop, null));
                    }
                    else
                    {
                        properties.Add(new Property(prop, prop.GetValue(this)));
                    }
                }

                // The list is wrapped read-only because it is shared by every instance of the type
                // through the cache.
                return properties.AsReadOnly();
            });
        }

        #endregion
    }
}
