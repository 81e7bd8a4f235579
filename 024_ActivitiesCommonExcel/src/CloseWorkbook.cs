/*
 * Workflow step that closes a shared Excel workbook object handed in from an earlier step, and at
 * design time checks that its Workbook property is bound to an expression rather than left empty
 * or given a literal. Execute leaves all closing and saving to CommonExcelWorkbook.CloseWorkbook.
 * Validate looks only at the stored property expressions and yields at most one error.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Versioning;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine.Exceptions;
using VALVINOR.Logic;
using VALVINOR.Logic.Interfaces;

namespace Activities.CommonExcel
{
    [LocalizablePath("Activities_CommonExcel_Path", typeof(Properties.Resources))]
    [LocalizableScreenName("CloseWorkbook_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("CloseWorkbook_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("CloseWorkbook_Representation", typeof(Properties.Resources))]
    [ImageAttribute(typeof(CloseWorkbook), "Activities.CommonExcel.Icons.commonExcel.png")]
    public class CloseWorkbook : Activity, IValidatableActivity
    {
        [LocalizableScreenName("CloseWorkbook_Workbook_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConnectExcel_Workbook_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public CommonExcelWorkbook Workbook { get; set; }

        public override void Execute(int? optionID)
        {
            // A missing workbook fails here with the property name, instead of as a null reference
            // inside CloseWorkbook.
            PropertyException.ThrowIfNull(Workbook, nameof(Workbook));

            Workbook.CloseWorkbook();
        }

        public IEnumerable<InvalidDataInfo> Validate(IEnumerable<StepPropertyValue> values)
        {
            ArgumentNullException.ThrowIfNull(values, nameof(values));

            // If values has no entry for Workbook, nothing is reported.
            StepPropertyValue workbook = values.FirstOrDefault(x => x.PropertyName == nameof(Workbook));
            if (workbook is null) 
            {
                yield break;
            }

            // An empty or whitespace expression, or one starting with '@' or a double quote, gives
            // one error; for example, the expression "book.xlsx" written with its quotes starts
            // with a quote and is rejected.
            if (string.IsNullOrWhiteSpace(workbook.Expression) ||
                workbook.Expression.StartsWith('@') ||
                workbook.Expression.StartsWith('"'))
            {
                yield return new InvalidDataInfo(Activities.CommonExcel.Properties.Resources.Workbook_Validate_Exception, workbook.PropertyName);
            }
        }
    }
}
