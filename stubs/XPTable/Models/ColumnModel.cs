// Stand-in for the XPTable library, written from the product's callers.
using System.Collections.ObjectModel;

namespace XPTable.Models
{
    public enum ColumnAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>The columns of a table, in display order.</summary>
    public class ColumnModel
    {
        internal Table Table;

        public ColumnModel(Column[] columns)
        {
            Columns = new ColumnCollection((Column[])columns.Clone());
            foreach (Column column in columns)
            {
                column.Model = this;
            }
        }

        public ColumnCollection Columns { get; }
    }

    public class ColumnCollection : ReadOnlyCollection<Column>
    {
        internal ColumnCollection(Column[] columns) : base(columns)
        {
        }
    }

    /// <summary>A column header; the column's type decides how its cells are drawn.</summary>
    public abstract class Column
    {
        internal ColumnModel Model;
        private string text = "";
        private int width = 75;
        private ColumnAlignment alignment = ColumnAlignment.Left;

        /// <summary>The header text; changing it repaints the header.</summary>
        public string Text
        {
            get => text;
            set { text = value ?? ""; Changed(); }
        }

        public int Width
        {
            get => width;
            set { width = value; Changed(); }
        }

        /// <summary>Alignment of the header text and of the cells' contents.</summary>
        public ColumnAlignment Alignment
        {
            get => alignment;
            set { alignment = value; Changed(); }
        }

        /// <summary>Whether a click on the header sorts the rows by this column.</summary>
        public bool Sortable { get; set; }

        /// <summary>Whether clicking this column selects the row, and whether it shows the selection.</summary>
        public bool Selectable { get; set; } = true;

        private void Changed() => Model?.Table?.ModelChanged();
    }

    /// <summary>Shows the cell's text; sorts numerically by the cell's Data.</summary>
    public class NumberColumn : Column
    {
    }

    /// <summary>Shows the cell's text.</summary>
    public class TextColumn : Column
    {
    }

    /// <summary>Shows a check box for the cell's Checked state; a click toggles it.</summary>
    public class CheckBoxColumn : Column
    {
        /// <summary>Whether the cell's text is drawn beside the box.</summary>
        public bool DrawText { get; set; } = true;
    }
}
