// Stand-in for the pendant's grid control (DRAVEVIO.Robotics.Paint.TPU.Controls.TpuGrid): a table
// of text cells with header rows, drawn by itself.
namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class TpuGrid : Control
    {
        public TpuGrid()
        {
            Items = new TpuGridItems();
        }

        public TpuGridItems Items { get; private set; }

        /// <summary>Gets or sets the number of header rows.</summary>
        public int RowsHeader { get; set; }

        public int ColumnsHeader { get; set; }

        public int Column { get; set; }

        public int Row { get; set; }

        public Color Background { get; set; }

        public bool WholeLineSelection { get; set; }

        public bool Transparent { get; set; }

        public new bool DoubleBuffered
        {
            get { return base.DoubleBuffered; }
            set { base.DoubleBuffered = value; }
        }

        public void TpuInvalidate()
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            const int Height = 20;
            for (int row = 0; row < Items.RowCount; row++)
            {
                int x = 0;
                for (int column = 0; column < Items.ColumnCount; column++)
                {
                    TpuGridColumnInfo info = Items.GetColumnInfo(column);
                    Rectangle cell = new Rectangle(x, row * Height, info.Width, Height);
                    if (row < RowsHeader)
                    {
                        e.Graphics.FillRectangle(Brushes.Gainsboro, cell);
                    }

                    StringFormat format = new StringFormat { Alignment = (StringAlignment)info.Alignment, LineAlignment = StringAlignment.Center };
                    e.Graphics.DrawString(Items[column, row].Text, Font, Brushes.Black, cell, format);
                    e.Graphics.DrawRectangle(Pens.LightGray, cell);
                    x += info.Width;
                }
            }
        }

        public class TpuGridColumnInfo
        {
            public enum TextAlignment
            {
                Left,
                Middle,
                Right,
            }

            public int Width { get; set; } = 80;

            public TextAlignment Alignment { get; set; }
        }

        public class TpuGridCell
        {
            public string Text { get; set; }
        }

        /// <summary>The cells, addressed by column and row.</summary>
        public class TpuGridItems
        {
            private readonly List<TpuGridColumnInfo> _columns = new List<TpuGridColumnInfo>();
            private readonly List<TpuGridCell[]> _rows = new List<TpuGridCell[]>();

            public int RowCount
            {
                get { return _rows.Count; }
            }

            internal int ColumnCount
            {
                get { return _columns.Count; }
            }

            public TpuGridCell this[int column, int row]
            {
                get { return _rows[row][column]; }
            }

            public void Clear()
            {
                _columns.Clear();
                _rows.Clear();
            }

            public void SetSize(int columns, int rows)
            {
                Clear();
                _columns.AddRange(Enumerable.Range(0, columns).Select(c => new TpuGridColumnInfo()));
                for (int row = 0; row < rows; row++)
                {
                    AddRow();
                }
            }

            public TpuGridColumnInfo GetColumnInfo(int column)
            {
                return _columns[column];
            }

            /// <summary>Keeps the first rows.</summary>
            public void TruncRows(int rows)
            {
                if (rows < _rows.Count)
                {
                    _rows.RemoveRange(rows, _rows.Count - rows);
                }
            }

            /// <summary>Adds an empty row and returns the row count.</summary>
            public int AddRow()
            {
                _rows.Add(_columns.Select(c => new TpuGridCell()).ToArray());
                return _rows.Count;
            }
        }
    }
}
