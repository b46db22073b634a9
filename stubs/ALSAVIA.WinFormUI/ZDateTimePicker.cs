// Stand-in for the ALSAVIA.WinFormUI control library, written from the product's callers.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ALSAVIA.WinFormUI
{
    /// <summary>
    /// A date box: a text box holding the date as text in the string pattern <see cref="Format"/>,
    /// with a drop-down calendar. Choosing a date writes it into Text, which raises TextChanged.
    /// </summary>
    public class ZDateTimePicker : TextBox
    {
        private readonly InnerButton dropButton = new InnerButton(true);
        private readonly MonthCalendar calendar = new MonthCalendar();
        private readonly ToolStripDropDown dropDown = new ToolStripDropDown();
        private readonly CueLabel cue;

        public ZDateTimePicker()
        {
            BackColor = SystemColors.Window;
            dropButton.Click += (s, e) => ShowCalendar();
            Controls.Add(dropButton);
            cue = new CueLabel(this, 18, 0);
            calendar.MaxSelectionCount = 1;
            calendar.DateSelected += (s, e) =>
            {
                dropDown.Close();
                Text = e.Start.ToString(Format);
            };
            dropDown.Padding = Padding.Empty;
            dropDown.Items.Add(new ToolStripControlHost(calendar) { Margin = Padding.Empty, Padding = Padding.Empty });
        }

        /// <summary>The date pattern of Text, for example "yyyy-MM-dd".</summary>
        public string Format { get; set; } = "yyyy-MM-dd";

        /// <summary>True lets the date be typed; false allows only the calendar.</summary>
        public bool Editable
        {
            get { return !ReadOnly; }
            set { ReadOnly = !value; }
        }

        public Color BorderColorFocus { get; set; } = Color.FromArgb(71, 154, 255);

        public Color BorderColorHover { get; set; } = Color.FromArgb(153, 153, 153);

        public Color BorderColorNormal { get; set; } = Color.FromArgb(184, 184, 184);

        public string WaterText
        {
            get { return cue.Text; }
            set { cue.Text = value ?? ""; }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Size client = ClientSize;
            dropButton.SetBounds(client.Width - 17, Math.Max(0, (client.Height - 16) / 2), 16, 16);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (ReadOnly && e.Button == MouseButtons.Left)
            {
                ShowCalendar();
            }
        }

        private void ShowCalendar()
        {
            DateTime date;
            if (!DateTime.TryParseExact(Text, Format, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
            {
                date = DateTime.Today;
            }
            calendar.SetDate(date);
            dropDown.Show(this, new Point(0, Height));
        }
    }
}
