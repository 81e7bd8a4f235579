/*
 * Renames the worksheet chosen by NameList to NewSheetName in the workbook held by ExcelVariable,
 * through interop. ReadProps overrides how the default property list is built, so the sheet
 * selector and the new name start with null defaults instead of captured values.
 */
using System;
using System.Collections.Generic;
using ExcelCellProperties.Properties;
using VALVINOR;
using VALVINOR.Core.Attributes;
using VALVINOR.Core;
using Activities.Office.InteropExcel.Helpers;

namespace Activities.Office.InteropExcel
{
    [LocalizableScreenName("Excel_RenameSheet_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableDescription("Excel_RenameSheet_Description", typeof(ExcelCellProperties.Properties.Resources))]
    [LocalizableRepresentation("RenameSheet_Representation", typeof(Properties.Resources))]
    [LocalizablePath("InteropExcelSheetActivity_Path", typeof(Properties.Resources))]
    [Image(typeof(RenameSheet), "Activities.Office.InteropExcel.Icons.rename_sheet.svg")]
    [PathIndex(60, 30, 20, 60)]
    public class RenameSheet: Abstracts.ExcelWithList
    {
        #region Properties

        [LocalizableScreenName("Excel_NewName_ScreenName", typeof(ExcelCellProperties.Properties.Resources))]
        [LocalizableDescription("Excel_NewName_Description", typeof(ExcelCellProperties.Properties.Resources))]
        [IsRequired(true)]
        public string NewSheetName { get; set; } = Resources.Excel_Sample_NewSheetName;

        #endregion

        #region Methods
        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(ExcelVariable, nameof(ExcelVariable));


            // As in RemoveSheet, the helper gets the workbook's Application object. Only
            // ExcelVariable is checked here, and NewSheetName goes to the helper as it is.
            ExcelHelper.RenameSheet(ExcelVariable.GetInteropWorkbook().Application, NameList, NewSheetName);
        }

        /// <summary>
        /// Builds the list once per type through GetOrAdd on _defaultProperties, taking only
        /// properties with a public getter and setter. NameList and NewSheetName get null defaults,
        /// and every other property takes its current value on the instance that first triggers the
        /// build.
        /// </summary>
        protected override void ReadProps(Type type)
        {
            Properties = _defaultProperties.GetOrAdd(type, t =>
            {
                System.Reflection.PropertyInfo[] props = t.GetProperties();
                var properties = new List<Property>(props.Length);
                foreach (System.Reflection.PropertyInfo propertyInfo in props)
                {
                    if (propertyInfo.CanRead && propertyInfo.CanWrite
                        && propertyInfo.SetMethod.IsPublic && propertyInfo.GetMethod.IsPublic)
                    {
                        if (propertyInfo.Name == nameof(NameList) || propertyInfo.Name == nameof(NewSheetName))
                        {
                            // We are setting the properties names to null because we don't want the properties to be deserialized
                            // afterwards this will be set with the property value
                            properties.Add(new Property(propertyInfo, null));
                        }
                        else
                        {
                            properties.Add(new Property(propertyInfo, propertyInfo.GetValue(this)));
                        }
                    }
                }

                return properties.AsReadOnly();
            });
        }
        #endregion
    }
}
