/*
 * Holds four edge widths and two brushes for a selector cell. While IsDefault is true every side
 * reads Stroke and the stored per-side values are ignored.
 */
using System.Windows.Media;

namespace Studio.Views.ProjectScreen.Tools.ExcelRangeSelector
{
    public class ExcelSelectorCellThickness
    {
        public int Stroke { get; set; }

        private int _top;
        public int Top
        {
            // Example: Stroke 1 and _top 4 read as 1 while IsDefault is true, and as 4 once it is
            // false.
            get => IsDefault ? Stroke : _top;
            set => _top = value;
        }

        private int _bottom;
        public int Bottom
        {
            get => IsDefault ? Stroke : _bottom;
            set => _bottom = value;
        }

        private int _left;
        public int Left
        {
            get => IsDefault ? Stroke : _left;
            set => _left = value;
        }

        private int _right;

        public int Right
        {
            get => IsDefault ? Stroke : _right;
            set => _right = value;
        }

        /// <summary>
        /// Starts true, so a new instance reports Stroke on every side until this is set false.
        /// </summary>
        public bool IsDefault { get; set; } = true;
        public SolidColorBrush Brush { get; set; } = Brushes.LightGray;
        public SolidColorBrush BorderBrush { get; set; } = Brushes.Black;
    }
}
