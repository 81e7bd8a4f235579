/*
 * Appends the rows of a DataTable below the last used row of one worksheet in an Excel file,
 * optionally preceded by a row of column names, and saves the file. Execute hands the four input
 * properties straight to ExcelHelper.AppendRange, which opens the workbook, finds where to write
 * and saves it. ReadProps supplies the activity's property list with default values, built once
 * per type and then shared.
 */
using Activities.Office.OpenXMLExcel.Helpers;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.CustomProperty;
using VALVINOR.Core.Exceptions;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using VALVINOR.Enums;

namespace Activities.Office.OpenXMLExcel
{
    [LocalizablePath("OpenXMLExcelActivityBase_Path", typeof(Properties.Resources))]
    [Image(typeof(ReadRangeInLoop), "Activities.Office.OpenXMLExcel.Icons.ExcelXMLIcon.png")]
    [LocalizableScreenName("AppendRange_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("AppendRange_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("AppendRange_Representation", typeof(Properties.Resources))] 
    [PathIndex(new int[] { 60, 20, 41 })]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsClassic, PlatformCompatibilityTypes.WindowsModern)]
    public sealed class AppendRange : Activity
    {
        #region Properties
            
        #region Input
        // Path of the workbook that the helper opens and then saves in place.
        [LocalizableScreenName("PathToFile_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("PathToFile_Description", typeof(Properties.Resources))]
        [IsFilePathChooser(FileType.Excel, true)]
        [IsRequired(true)]
        public string PathToFile { get; set; }

        // Name of the target sheet; if no sheet has this name, the helper throws before anything
        // is written. The default comes from the same resource string that ReadRangeInLoop uses.
        [LocalizableScreenName("NameList_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("NameList_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public ExcelSheetSelector NameList { get; set; } = OpenXMLExcel.Properties.Resources.ReadRangeInLoop_SheetName_Value;

        [LocalizableScreenName("AppendRange_DataTable_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("AppendRange_DataTable_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public DataTable DataTable { get; set; }

        // When true, one extra row of DataTable column names is written above the data rows.
        [LocalizableScreenName("AppendRange_AddHeaders_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("AppendRange_AddHeaders_Description", typeof(Properties.Resources))]
        public bool AddHeaders { get; set; } = true;

        #endregion Input

        #region Output

        #endregion Output

        #endregion Properties
            
        #region Constructors

        #endregion

        #region Methods
        public override void Execute(int? optionID)
        {
            // All the work, including opening and saving the file, happens in the helper, and no
            // output property is set.
            ExcelHelper.AppendRange(PathToFile, NameList, DataTable, AddHeaders);
        }

        #endregion Methods


        protected override void ReadProps(Type type)
        {
            // The property list is computed once per activity type and cached, so later instances
            // reuse it and the recorded defaults are those of the instance that first got here.
            Properties = _defaultProperties.GetOrAdd(type, t =>
            {
                var declaredProperties = t.GetProperties();
                var props = new List<Property>(declaredProperties.Length);
                foreach (var declaredProperty in declaredProperties)
                {
                    // Only properties that are readable and writable through public accessors
                    // become entries.
                    if (declaredProperty.CanRead && declaredProperty.CanWrite && declaredProperty.SetMethod.IsPublic && declaredProperty.GetMethod.IsPublic)
                    {
                        // NameList is recorded with a null default instead of its current value,
                        // while every other property stores what this instance holds.
                        if (declaredProperty.Name == nameof(NameList))
                            props.Add(new Property(declaredProperty, null));
                        else
                            props.Add(new Property(declaredProperty, declaredProperty.GetValue(this)));
                    }
                }

                return props.AsReadOnly();
            });
        }
    }
}
