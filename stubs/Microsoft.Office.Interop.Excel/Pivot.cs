// Stands in for Excel's PivotCaches/PivotCache/PivotTable/PivotField COM objects, on ClosedXML pivot tables.
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class PivotCaches
    {
        private readonly Workbook _workbook;
        internal PivotCaches(Workbook workbook) => _workbook = workbook;

        public PivotCache Create(XlPivotTableSourceType SourceType, object SourceData) => new((Range)SourceData);
    }

    public class PivotCache
    {
        private readonly Range _source;
        internal PivotCache(Range source) => _source = source;

        public PivotTable CreatePivotTable(object TableDestination, object TableName = null)
        {
            var target = (Range)TableDestination;
            return new PivotTable(target.Worksheet.Sheet.PivotTables.Add(Convert.ToString(TableName), target.XL.FirstCell(), _source.XL));
        }
    }

    public class PivotTable
    {
        internal PivotTable(IXLPivotTable table) => Table = table;
        internal IXLPivotTable Table { get; }

        public PivotField PivotFields(object Index) => new(this, Convert.ToString(Index));

        public PivotField AddDataField(PivotField Field, object Caption = null, object Function = null)
        {
            var value = Table.Values.Add(Field.SourceName, Convert.ToString(Caption ?? Field.SourceName));
            value.SummaryFormula = (XlConsolidationFunction)Convert.ToInt32(Function ?? XlConsolidationFunction.xlSum) switch
            {
                XlConsolidationFunction.xlCount => XLPivotSummary.Count,
                XlConsolidationFunction.xlAverage => XLPivotSummary.Average,
                XlConsolidationFunction.xlMax => XLPivotSummary.Maximum,
                XlConsolidationFunction.xlMin => XLPivotSummary.Minimum,
                _ => XLPivotSummary.Sum,
            };
            return Field;
        }
    }

    public class PivotField
    {
        private readonly PivotTable _table;

        internal PivotField(PivotTable table, string name)
        {
            _table = table;
            SourceName = name;
        }

        public string SourceName { get; }

        public XlPivotFieldOrientation Orientation
        {
            set
            {
                if (value == XlPivotFieldOrientation.xlRowField) _table.Table.RowLabels.Add(SourceName);
                else if (value == XlPivotFieldOrientation.xlColumnField) _table.Table.ColumnLabels.Add(SourceName);
                else if (value == XlPivotFieldOrientation.xlPageField) _table.Table.ReportFilters.Add(SourceName);
            }
        }
    }
}
