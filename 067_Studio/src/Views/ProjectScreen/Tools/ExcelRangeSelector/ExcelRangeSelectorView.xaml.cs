using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Splat;
using Studio.LocalizationUI;
using VALVINOR.Core.Excel;

namespace Studio.Views.ProjectScreen.Tools.ExcelRangeSelector
{
	/// <summary>
	/// Shows a sheet of the workbook at PathToExcelFile (read through IExcelActivityHelper) as a grid of cells;
	/// a click picks a cell, a drag a range (unless IsSingleCell). OnSheetSelected and OnRangeSelected tell the picks
	/// in A1 notation; SelectedSheet and SelectionRange set what is shown as picked.
	/// </summary>
	public partial class ExcelRangeSelectorView : UserControl
	{
		public static readonly DependencyProperty PathToExcelFileProperty = DependencyProperty.Register(nameof(PathToExcelFile), typeof(string),
			typeof(ExcelRangeSelectorView), new PropertyMetadata(null, (d, _) => ((ExcelRangeSelectorView)d).LoadSheets()));

		public static readonly DependencyProperty SelectionRangeProperty = DependencyProperty.Register(nameof(SelectionRange), typeof(string),
			typeof(ExcelRangeSelectorView), new PropertyMetadata(null, (d, _) => ((ExcelRangeSelectorView)d).Highlight()));

		public static readonly DependencyProperty SelectedSheetProperty = DependencyProperty.Register(nameof(SelectedSheet), typeof(string),
			typeof(ExcelRangeSelectorView), new PropertyMetadata(null, (d, e) => ((ExcelRangeSelectorView)d).SheetsComboBox.SelectedItem = e.NewValue));

		public static readonly DependencyProperty IsSingleCellProperty = DependencyProperty.Register(nameof(IsSingleCell), typeof(bool),
			typeof(ExcelRangeSelectorView));

		private static readonly SolidColorBrush SelectedBrush = new(Color.FromArgb(80, 33, 115, 70));

		private readonly List<ExcelSelectorCell> _cells = new();
		private ExcelSelectorCell? _start;
		private ExcelSelectorCell? _end;

		public ExcelRangeSelectorView()
		{
			InitializeComponent();
		}

		public event EventHandler<string>? OnRangeSelected;

		public event EventHandler<string>? OnSheetSelected;

		public string PathToExcelFile { get => (string)GetValue(PathToExcelFileProperty); set => SetValue(PathToExcelFileProperty, value); }

		public string SelectionRange { get => (string)GetValue(SelectionRangeProperty); set => SetValue(SelectionRangeProperty, value); }

		public string SelectedSheet { get => (string)GetValue(SelectedSheetProperty); set => SetValue(SelectedSheetProperty, value); }

		public bool IsSingleCell { get => (bool)GetValue(IsSingleCellProperty); set => SetValue(IsSingleCellProperty, value); }

		private static IExcelActivityHelper Helper => Locator.Current.GetService<IExcelActivityHelper>()
			?? throw new InvalidOperationException(nameof(IExcelActivityHelper));

		/// <summary>A1 name of a cell: zero-based column 27, row 0 gives "AB1".</summary>
		public static string CellName(int column, int row)
		{
			var letters = string.Empty;
			for (var c = column + 1; c > 0; c = (c - 1) / 26)
				letters = (char)('A' + (c - 1) % 26) + letters;
			return letters + (row + 1);
		}

		private void LoadSheets()
		{
			SheetsComboBox.ItemsSource = null;
			_cells.Clear();
			CellsCanvas.Children.Clear();
			if (string.IsNullOrEmpty(PathToExcelFile) || !File.Exists(PathToExcelFile))
				return;
			try
			{
				var sheets = Helper.GetSheetNames(PathToExcelFile);
				SheetsComboBox.ItemsSource = sheets;
				SheetsComboBox.SelectedItem = sheets.Contains(SelectedSheet) ? SelectedSheet : sheets.FirstOrDefault();
			}
			catch (IOException)
			{
				MessageBox.Show(Window.GetWindow(this), UIElements.ExcelRangeSelector_IO_Error, UIElements.ExcelRangeSelector_Error_Header);
			}
		}

		private void SheetsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (SheetsComboBox.SelectedItem is not string sheet)
				return;

			SelectedSheet = sheet;
			OnSheetSelected?.Invoke(this, sheet);
			_cells.Clear();
			CellsCanvas.Children.Clear();
			var model = Helper.GetSheetCells(PathToExcelFile, sheet);
			// Cells with heavier borders are drawn last, so their borders stay on top of their neighbours' grid lines.
			foreach (var cell in model.Cells.Cast<ExcelCellModel>().Where(c => c != null).Select(c => new ExcelSelectorCell(c)).OrderBy(c => c.Order))
			{
				cell.Draw(CellsCanvas);
				_cells.Add(cell);
			}

			CellsCanvas.Width = _cells.Count == 0 ? 0 : _cells.Max(c => c.Left + c.Width);
			CellsCanvas.Height = _cells.Count == 0 ? 0 : _cells.Max(c => c.Top + c.Height);
			Highlight();
		}

		private ExcelSelectorCell? CellAt(Point point) =>
			_cells.FirstOrDefault(c => point.X >= c.Left && point.X < c.Left + c.Width && point.Y >= c.Top && point.Y < c.Top + c.Height);

		private void CellsCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_start = _end = CellAt(e.GetPosition(CellsCanvas));
			if (_start != null)
				CellsCanvas.CaptureMouse();
		}

		private void CellsCanvas_MouseMove(object sender, MouseEventArgs e)
		{
			if (_start == null || IsSingleCell || e.LeftButton != MouseButtonState.Pressed)
				return;
			_end = CellAt(e.GetPosition(CellsCanvas)) ?? _end;
			Paint(_start, _end!);
		}

		private void CellsCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			CellsCanvas.ReleaseMouseCapture();
			if (_start == null || _end == null)
				return;

			var first = CellName(Math.Min(_start.Column, _end.Column), Math.Min(_start.Row, _end.Row));
			var last = CellName(Math.Max(_start.Column, _end.Column), Math.Max(_start.Row, _end.Row));
			_start = _end = null;
			var range = first == last ? first : first + ":" + last;
			SelectionRange = range;
			OnRangeSelected?.Invoke(this, range);
		}

		/// <summary>Marks the cells of SelectionRange ("B2" or "B2:D5").</summary>
		private void Highlight()
		{
			var parts = (SelectionRange ?? string.Empty).Split(':');
			var from = _cells.FirstOrDefault(c => CellName(c.Column, c.Row).Equals(parts[0], StringComparison.OrdinalIgnoreCase));
			var to = _cells.FirstOrDefault(c => CellName(c.Column, c.Row).Equals(parts[^1], StringComparison.OrdinalIgnoreCase));
			if (from != null && to != null)
				Paint(from, to);
			else
				_cells.ForEach(c => c.SetBackgroundColor(Brushes.Transparent));
		}

		private void Paint(ExcelSelectorCell from, ExcelSelectorCell to)
		{
			foreach (var cell in _cells)
			{
				var inside = cell.Column >= Math.Min(from.Column, to.Column) && cell.Column <= Math.Max(from.Column, to.Column)
					&& cell.Row >= Math.Min(from.Row, to.Row) && cell.Row <= Math.Max(from.Row, to.Row);
				cell.SetBackgroundColor(inside ? SelectedBrush : Brushes.Transparent);
			}
		}
	}
}
