// Stand-in for the ALSAVIA.WinFormUI control library, written from the product's callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ALSAVIA.WinFormUI
{
    /// <summary>
    /// A combo box whose <see cref="Editable"/> flag switches between a typed and a list-only
    /// box, with a cue text while nothing is chosen. Border colours and the search flag are kept
    /// as set.
    /// </summary>
    public class ZComboBox : ComboBox
    {
        private readonly CueLabel cue;

        public ZComboBox()
        {
            cue = new CueLabel(this, SystemInformation.VerticalScrollBarWidth + 2, 2);
        }

        public bool Editable
        {
            get { return DropDownStyle == ComboBoxStyle.DropDown; }
            set { DropDownStyle = value ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList; }
        }

        public Color BorderColorFocus { get; set; } = Color.FromArgb(71, 154, 255);

        public Color BorderColorHover { get; set; } = Color.FromArgb(153, 153, 153);

        public Color BorderColorNormal { get; set; } = Color.FromArgb(184, 184, 184);

        public bool ShowSearchButton { get; set; }

        public string WaterText
        {
            get { return cue.Text; }
            set { cue.Text = value ?? ""; }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            cue?.UpdateState();
        }

        protected override void OnDropDownStyleChanged(EventArgs e)
        {
            base.OnDropDownStyleChanged(e);
            cue?.UpdateState();
        }
    }
}
