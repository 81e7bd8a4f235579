// Stands in for the Excel interop enums the Excel parts use (same names and numbers as Excel's),
// and maps them to ClosedXML's values.
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlCSV = 6, xlOpenXMLWorkbook = 51, xlOpenXMLWorkbookMacroEnabled = 52, xlExcel8 = 56 }
    public enum XlFixedFormatType { xlTypePDF = 0, xlTypeXPS = 1 }
    public enum XlSaveAsAccessMode { xlExclusive = 3, xlNoChange = 1, xlShared = 2 }
    public enum XlYesNoGuess { xlGuess = 0, xlNo = 2, xlYes = 1 }
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignCenterAcrossSelection = 7, xlHAlignDistributed = -4117, xlHAlignFill = 5, xlHAlignGeneral = 1, xlHAlignJustify = -4130, xlHAlignLeft = -4131, xlHAlignRight = -4152 }
    public enum XlVAlign { xlVAlignBottom = -4107, xlVAlignCenter = -4108, xlVAlignDistributed = -4117, xlVAlignJustify = -4130, xlVAlignTop = -4160 }
    public enum XlUnderlineStyle { xlUnderlineStyleDouble = -4119, xlUnderlineStyleDoubleAccounting = 5, xlUnderlineStyleNone = -4142, xlUnderlineStyleSingle = 2, xlUnderlineStyleSingleAccounting = 4 }
    public enum XlLineStyle { xlContinuous = 1, xlDash = -4115, xlDashDot = 4, xlDashDotDot = 5, xlDot = -4118, xlDouble = -4119, xlSlantDashDot = 13, xlLineStyleNone = -4142 }
    public enum XlBorderWeight { xlHairline = 1, xlMedium = -4138, xlThick = 4, xlThin = 2 }
    public enum XlBordersIndex { xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10 }
    public enum XlPivotFieldOrientation { xlHidden = 0, xlRowField = 1, xlColumnField = 2, xlPageField = 3, xlDataField = 4 }
    public enum XlPivotTableSourceType { xlDatabase = 1 }
    public enum XlConsolidationFunction { xlAverage = -4106, xlCount = -4112, xlMax = -4136, xlMin = -4139, xlSum = -4157 }

    internal static class Map
    {
        internal static readonly Dictionary<XLAlignmentHorizontalValues, int> HAlign = new()
        {
            [XLAlignmentHorizontalValues.General] = 1, [XLAlignmentHorizontalValues.Left] = -4131, [XLAlignmentHorizontalValues.Center] = -4108,
            [XLAlignmentHorizontalValues.Right] = -4152, [XLAlignmentHorizontalValues.Justify] = -4130, [XLAlignmentHorizontalValues.Fill] = 5,
            [XLAlignmentHorizontalValues.CenterContinuous] = 7, [XLAlignmentHorizontalValues.Distributed] = -4117,
        };

        internal static readonly Dictionary<XLAlignmentVerticalValues, int> VAlign = new()
        {
            [XLAlignmentVerticalValues.Top] = -4160, [XLAlignmentVerticalValues.Center] = -4108, [XLAlignmentVerticalValues.Bottom] = -4107,
            [XLAlignmentVerticalValues.Justify] = -4130, [XLAlignmentVerticalValues.Distributed] = -4117,
        };

        internal static readonly Dictionary<XLFontUnderlineValues, int> Underline = new()
        {
            [XLFontUnderlineValues.None] = -4142, [XLFontUnderlineValues.Single] = 2, [XLFontUnderlineValues.Double] = -4119,
            [XLFontUnderlineValues.SingleAccounting] = 4, [XLFontUnderlineValues.DoubleAccounting] = 5,
        };

        private static readonly (XLBorderStyleValues XL, XlLineStyle Style, XlBorderWeight Weight)[] Lines =
        {
            (XLBorderStyleValues.None, XlLineStyle.xlLineStyleNone, XlBorderWeight.xlThin),
            (XLBorderStyleValues.Hair, XlLineStyle.xlContinuous, XlBorderWeight.xlHairline),
            (XLBorderStyleValues.Thin, XlLineStyle.xlContinuous, XlBorderWeight.xlThin),
            (XLBorderStyleValues.Medium, XlLineStyle.xlContinuous, XlBorderWeight.xlMedium),
            (XLBorderStyleValues.Thick, XlLineStyle.xlContinuous, XlBorderWeight.xlThick),
            (XLBorderStyleValues.Dashed, XlLineStyle.xlDash, XlBorderWeight.xlThin),
            (XLBorderStyleValues.MediumDashed, XlLineStyle.xlDash, XlBorderWeight.xlMedium),
            (XLBorderStyleValues.Dotted, XlLineStyle.xlDot, XlBorderWeight.xlThin),
            (XLBorderStyleValues.Double, XlLineStyle.xlDouble, XlBorderWeight.xlThick),
            (XLBorderStyleValues.DashDot, XlLineStyle.xlDashDot, XlBorderWeight.xlThin),
            (XLBorderStyleValues.MediumDashDot, XlLineStyle.xlDashDot, XlBorderWeight.xlMedium),
            (XLBorderStyleValues.DashDotDot, XlLineStyle.xlDashDotDot, XlBorderWeight.xlThin),
            (XLBorderStyleValues.MediumDashDotDot, XlLineStyle.xlDashDotDot, XlBorderWeight.xlMedium),
            (XLBorderStyleValues.SlantDashDot, XlLineStyle.xlSlantDashDot, XlBorderWeight.xlMedium),
        };

        internal static (XlLineStyle Style, XlBorderWeight Weight) Line(XLBorderStyleValues value)
        {
            var line = Lines.First(l => l.XL == value);
            return (line.Style, line.Weight);
        }

        /// <summary> The closest ClosedXML style; a line style with no such weight falls back to its thin form. </summary>
        internal static XLBorderStyleValues Border(XlLineStyle style, XlBorderWeight weight) =>
            Lines.Where(l => l.Style == style).OrderBy(l => l.Weight == weight ? 0 : 1).Select(l => l.XL).FirstOrDefault(XLBorderStyleValues.Thin);

        internal static double ToOle(XLColor color) => color.ColorType == XLColorType.Color
            ? color.Color.R + color.Color.G * 256d + color.Color.B * 65536d : 0d;

        internal static XLColor FromOle(object value)
        {
            var ole = Convert.ToInt32(value);
            return XLColor.FromArgb(ole & 0xFF, (ole >> 8) & 0xFF, (ole >> 16) & 0xFF);
        }
    }
}
