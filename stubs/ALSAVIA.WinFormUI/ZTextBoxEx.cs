// Stand-in for the ALSAVIA.WinFormUI control library, written from the product's callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ALSAVIA.WinFormUI
{
    public enum ImageStyle
    {
        Left,
        Right
    }

    /// <summary>
    /// A text box with an optional clear button and a cue text. The border colours, the image and
    /// the search flag are kept as set; the plain text box border is drawn.
    /// </summary>
    public class ZTextBoxEx : TextBox
    {
        private readonly InnerButton clearButton = new InnerButton(false);
        private readonly CueLabel cue;
        private bool showClose;

        public ZTextBoxEx()
        {
            clearButton.Visible = false;
            clearButton.Click += (s, e) =>
            {
                Text = "";
                Focus();
            };
            Controls.Add(clearButton);
            cue = new CueLabel(this, 18, 0);
        }

        public Color BorderColorFocus { get; set; } = Color.FromArgb(71, 154, 255);

        public Color BorderColorHover { get; set; } = Color.FromArgb(153, 153, 153);

        public Color BorderColorNormal { get; set; } = Color.FromArgb(184, 184, 184);

        public Image Image { get; set; }

        public ImageStyle ImageStyle { get; set; }

        public bool ShowSearch { get; set; }

        public bool ShowClose
        {
            get { return showClose; }
            set
            {
                showClose = value;
                UpdateClearButton();
            }
        }

        public string WaterText
        {
            get { return cue.Text; }
            set { cue.Text = value ?? ""; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            UpdateClearButton();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateClearButton();
        }

        private void UpdateClearButton()
        {
            Size client = ClientSize;
            clearButton.SetBounds(client.Width - 17, Math.Max(0, (client.Height - 16) / 2), 16, 16);
            clearButton.Visible = showClose && TextLength > 0 && !ReadOnly;
        }
    }
}
