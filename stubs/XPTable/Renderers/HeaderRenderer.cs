// Stand-in for the XPTable library, written from the product's callers.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using XPTable.Models;

namespace XPTable.Renderers
{
    /// <summary>Draws the column headers of a table.</summary>
    public abstract class HeaderRenderer
    {
        /// <summary>Draws one column header; sortOrder is None unless the rows are sorted by it.</summary>
        public abstract void PaintHeader(Graphics g, Rectangle bounds, Column column, SortOrder sortOrder, Font font);

        /// <summary>Draws the empty header strip right of the last column.</summary>
        public abstract void PaintBackground(Graphics g, Rectangle bounds);
    }

    /// <summary>Flat Windows XP style headers: light gradient, shaded bottom edge, etched separators.</summary>
    public class XPHeaderRenderer : HeaderRenderer
    {
        public override void PaintBackground(Graphics g, Rectangle bounds)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            using (var brush = new LinearGradientBrush(bounds, Color.White, Color.FromArgb(235, 234, 219), LinearGradientMode.Vertical))
            {
                g.FillRectangle(brush, bounds);
            }
            Color[] shades = { Color.FromArgb(203, 199, 184), Color.FromArgb(214, 210, 194), Color.FromArgb(226, 222, 205) };
            for (int i = 0; i < shades.Length; i++)
            {
                using (var pen = new Pen(shades[i]))
                {
                    g.DrawLine(pen, bounds.Left, bounds.Bottom - 1 - i, bounds.Right - 1, bounds.Bottom - 1 - i);
                }
            }
        }

        public override void PaintHeader(Graphics g, Rectangle bounds, Column column, SortOrder sortOrder, Font font)
        {
            PaintBackground(g, bounds);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            using (var pen = new Pen(Color.FromArgb(199, 197, 178)))
            {
                g.DrawLine(pen, bounds.Right - 2, bounds.Top + 3, bounds.Right - 2, bounds.Bottom - 5);
            }
            g.DrawLine(Pens.White, bounds.Right - 1, bounds.Top + 3, bounds.Right - 1, bounds.Bottom - 5);

            Rectangle textBounds = new Rectangle(bounds.X + 3, bounds.Y, bounds.Width - 6, bounds.Height - 2);
            if (sortOrder != SortOrder.None)
            {
                textBounds.Width -= 10;
                int x = bounds.Right - 12;
                int y = bounds.Y + bounds.Height / 2 - 2;
                Point[] arrow = sortOrder == SortOrder.Ascending
                    ? new[] { new Point(x, y + 4), new Point(x + 7, y + 4), new Point(x + 3, y) }
                    : new[] { new Point(x, y), new Point(x + 7, y), new Point(x + 3, y + 4) };
                g.FillPolygon(Brushes.Gray, arrow);
            }
            using (StringFormat format = Table.CreateFormat(column.Alignment))
            {
                g.DrawString(column.Text, font, Brushes.Black, textBounds, format);
            }
        }
    }
}
