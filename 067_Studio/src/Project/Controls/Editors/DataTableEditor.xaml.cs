/*
 * Shows a DataTable in a DataGrid and can export its rows to a CSV file. Setting Data rebuilds the
 * grid's columns, and each column is bound through a new GUID instead of the table's own column
 * name. RowRefresh then shows a copy of the table whose columns are renamed to those GUIDs,
 * limited to the first RowCountForView rows. ExportCSV writes from Data itself, so every row is
 * exported, not only the rows on view.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CodeContractor.FeatureManagement;
using CodeContractor.FeatureManagement.Feature;
using Ookii.Dialogs.Wpf;
using EVVIVIO.FeatureFlags;
using Studio.Project.Controls.Editors.EditorPool;
using UI;

namespace Studio.Project.Controls.Editors
{
    /// <summary>
    /// Interaction logic for DataTableEditor.xaml
    /// </summary>
    public partial class DataTableEditor : UserControl
    {
        private const int RowCountForView = 100; // Only N rows for view

        /// <summary>
        /// One GUID per column of Data, kept in the same order, because RowRefresh renames columns
        /// by index.
        /// </summary>
        List<Guid> columnGuids;
        #region DependencyProperies 

        /// <summary>
        /// The callback fires only when a different table is set, null included. Adding rows to the
        /// current table does not rebuild the grid.
        /// </summary>
        public static readonly DependencyProperty ValueDataTableProperty =
            DependencyProperty.Register(
            "Data", typeof(DataTable), typeof(DataTableEditor),
            new UIPropertyMetadata(
                        new PropertyChangedCallback((obj, e) =>
                        {
                            (obj as DataTableEditor).RebuildDatagrid();
                        })));

        public static readonly DependencyProperty CanEditProperty =
            DependencyProperty.Register(
            "CanEdit", typeof(bool), typeof(DataTableEditor), new UIPropertyMetadata());
        #endregion DependencyProperies

        #region properties
        public DataTable Data
        {
            get => this.GetValue(ValueDataTableProperty) as DataTable;
            set => this.SetValue(ValueDataTableProperty, value);
        }

        public bool CanEdit
        {
            get => (bool?)this.GetValue(CanEditProperty) ?? true;
            set => this.SetValue(CanEditProperty, value);
        }
        #endregion 



        public DataTableEditor()
        {
            this.InitializeComponent();
            // Using itself as DataContext lets the XAML bind straight to Data and CanEdit.
            this.DataContext = this;
        }



        private void RebuildDatagrid()
        {

            // New GUIDs on every rebuild, so no bindings from an earlier table are left behind.
            columnGuids = new List<Guid>();
            DataGrid_Control.Columns.Clear();

            if (this.Data == null)
            {
                DataGrid_Control.ItemsSource = null;
                return;
            }

            foreach (DataColumn column in this.Data.Columns)
            {
                Guid guid = Guid.NewGuid();
                columnGuids.Add(guid);

                // The header shows Caption, while the binding path is only the GUID string, so
                // characters in column names never reach the path parser.
                DataGridTextColumn datacol = new DataGridTextColumn { Header = column.Caption, Binding = new Binding($"{guid}") };
                DataGrid_Control.Columns.Add(datacol);
            }
            RowRefresh();
        }

        public void ExportCSV()
        {
            if (this.Data == null)
            {
                return;
            }
            VistaSaveFileDialog dialog = new VistaSaveFileDialog
            {
                FileName = LocalizationUI.UIElements.DataTableEdiror_Export_FileNameSample,
                Filter = LocalizationUI.UIElements.DataTableEdiror_Export_FilterName
            };
            // A cancelled dialog gives an empty name, and the export stops with no file written.
            var result = dialog.ShowDialog(UI.Extensions.GetWindow(this)) == true ? dialog.FileName : string.Empty;
            if (string.IsNullOrEmpty(result))
            {
                return;
            }

            // For example, "report" becomes "report.csv", while "report.txt" is kept as it is.
            if (string.IsNullOrEmpty(System.IO.Path.GetExtension(result)))
            {
                result += ".csv";
            }
            try
            {
                // Overwrites any existing file; Encoding.UTF8 also writes a byte order mark.
                using (var file = new StreamWriter(result, false, Encoding.UTF8))
                {
                    // No header line is written, only the values of each row.
                    foreach (DataRow row in this.Data.Rows)
                    {
                        if (RpaFeatureManager.Default.IsEnabled(Features.ExportDataTableValuesSeparatedBySemicolon))
                        {
                            // Values holding a line break, semicolon or quote are wrapped in quotes so a
                            // reader does not split them; quotes inside values are doubled.
                            file.WriteLine(string.Join(';', row.ItemArray.Select(x => x.ToString().IndexOfAny(new[] { '\n', '\r', ';', '"' }) >= 0 ? $"\"{x.ToString().Replace("\"", "\"\"")}\"" : x.ToString())));
                        }
                        else
                        {
                            // For example, a,b is written as "a,b" in quotes, and He said "hi"
                            // becomes "He said ""hi""" in quotes; a DBNull value becomes empty.
                            file.WriteLine(string.Join(',', row.ItemArray.Select(x => x.ToString().IndexOfAny(new[] { '\n', '\r', ',', '"' }) >= 0 ? $"\"{x.ToString().Replace("\"", "\"\"")}\"" : x.ToString())));
                        }
                    }
                }
            }
            catch (IOException exception)
            {
                // Only IOException is caught: it is reported as a non-fatal error, and the export
                // ends.
                Studio.Interactions.MessageInteractions.Error
                    .Handle(new NonFatalException(Studio.LocalizationUI.Messages.Exception_FileIsUsedByAnotherProcess, exception))
                    .Subscribe();
            }
        }

        private void RowRefresh()
        {
            // Copy takes both schema and rows, so renaming the copy's columns leaves Data's own
            // names unchanged.
            var tableView = this.Data.Copy();
            for (int i = 0; i < this.columnGuids.Count; i++)
            {
                tableView.Columns[i].ColumnName = this.columnGuids[i].ToString();
            }

            // Take is lazy and shows at most 100 rows; for example, a table of 250 rows shows its
            // first 100.
            this.DataGrid_Control.ItemsSource = tableView.DefaultView.Cast<DataRowView>().Take(RowCountForView);
        }
    }
}
