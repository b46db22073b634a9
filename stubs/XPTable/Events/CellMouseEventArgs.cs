// Stand-in for the XPTable library, written from the product's callers.
using System;
using XPTable.Models;

namespace XPTable.Events
{
    public delegate void CellMouseEventHandler(object sender, CellMouseEventArgs e);

    /// <summary>Says which cell the mouse is over: row and column index plus the cell itself.</summary>
    public class CellMouseEventArgs : EventArgs
    {
        public CellMouseEventArgs(Cell cell, int row, int column)
        {
            Cell = cell;
            Row = row;
            Column = column;
        }

        public Cell Cell { get; }

        public int Row { get; }

        public int Column { get; }
    }
}
