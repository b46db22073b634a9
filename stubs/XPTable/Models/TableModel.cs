// Stand-in for the XPTable library, written from the product's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace XPTable.Models
{
    /// <summary>The rows of a table. Rows and cells may be changed from any thread.</summary>
    public class TableModel : IDisposable
    {
        internal Table Table;
        private int rowHeight = 20;

        public TableModel()
        {
            Rows = new RowCollection(this);
        }

        public RowCollection Rows { get; }

        public int RowHeight
        {
            get => rowHeight;
            set { rowHeight = Math.Max(1, value); Changed(); }
        }

        /// <summary>Empties the model and detaches it from its table.</summary>
        public void Dispose()
        {
            Rows.Clear();
            Table = null;
        }

        internal void Changed() => Table?.ModelChanged();
    }

    public class RowCollection : IEnumerable<Row>
    {
        private readonly TableModel model;
        private readonly List<Row> rows = new List<Row>();

        internal RowCollection(TableModel model)
        {
            this.model = model;
        }

        public Row this[int index]
        {
            get { lock (rows) { return rows[index]; } }
        }

        public int Count
        {
            get { lock (rows) { return rows.Count; } }
        }

        public void Add(Row row)
        {
            lock (rows)
            {
                rows.Add(row);
                row.Model = model;
            }
            model.Changed();
        }

        /// <summary>Enumerates a snapshot, so other threads may add or sort meanwhile.</summary>
        public IEnumerator<Row> GetEnumerator() => ((IEnumerable<Row>)ToArray()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal Row[] ToArray()
        {
            lock (rows)
            {
                return rows.ToArray();
            }
        }

        internal void Clear()
        {
            lock (rows)
            {
                rows.ForEach(row => row.Model = null);
                rows.Clear();
            }
            model.Changed();
        }

        /// <summary>Stable sort of the rows themselves, so row indexes follow the display.</summary>
        internal void Sort(Comparison<Row> comparison)
        {
            lock (rows)
            {
                List<Row> sorted = rows.OrderBy(r => r, Comparer<Row>.Create(comparison)).ToList();
                rows.Clear();
                rows.AddRange(sorted);
            }
            model.Changed();
        }
    }

    public class Row
    {
        internal TableModel Model;

        public Row(Cell[] cells)
        {
            Cells = cells ?? new Cell[0];
            foreach (Cell cell in Cells.Where(c => c != null))
            {
                cell.Row = this;
            }
        }

        public Cell[] Cells { get; }

        internal void Changed() => Model?.Changed();
    }

    /// <summary>One cell. Setting Text, ForeColor or Checked repaints the table, from any thread.</summary>
    public class Cell
    {
        internal Row Row;
        private string text;
        private Color foreColor = Color.Empty;
        private bool isChecked;

        /// <summary>A text cell; Data stays null.</summary>
        public Cell(string text)
        {
            this.text = text ?? "";
        }

        /// <summary>A value cell (e.g. a row number): Data holds the value, Text shows it.</summary>
        public Cell(object value)
        {
            Data = value;
            text = value == null ? "" : value.ToString();
        }

        /// <summary>A check box cell.</summary>
        public Cell(string text, bool check)
        {
            this.text = text ?? "";
            isChecked = check;
        }

        public string Text
        {
            get => text;
            set { text = value ?? ""; Changed(); }
        }

        /// <summary>Text colour; Color.Empty uses the table's colour.</summary>
        public Color ForeColor
        {
            get => foreColor;
            set { foreColor = value; Changed(); }
        }

        public bool Checked
        {
            get => isChecked;
            set { isChecked = value; Changed(); }
        }

        public object Data { get; set; }

        public object Tag { get; set; }

        /// <summary>When false a click does not toggle a check box cell.</summary>
        public bool Editable { get; set; } = true;

        public string ToolTipText { get; set; }

        private void Changed() => Row?.Changed();
    }
}
