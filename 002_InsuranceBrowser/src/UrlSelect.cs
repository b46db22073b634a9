/*
 * A fixed-size dialog that the caller prepares by adding items to the public comboBox and setting
 * MsgType, then shows with ShowDialog and reads Index and IsSave from afterward. OK and Cancel
 * close it through their DialogResult values, and Enter and Escape map to those buttons. The label
 * text and default selection are applied at Load, so MsgType and the items must be set before the
 * dialog is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace InsuranceBrowser
{
    /// <summary>
    /// 选择渠道 (MsgType 1) 或网址; IsSave 为保存为默认
    /// </summary>
    public class UrlSelect : Form
    {
        /// <summary>
        /// Public so callers can fill Items. The drop-down list style forbids typed text, so Index
        /// either names an item or is -1.
        /// </summary>
        public ComboBox comboBox = new ComboBox();

        private readonly Label label = new Label();
        private readonly CheckBox cbSave = new CheckBox();

        /// <summary>
        /// 1 选择渠道, 其他为选择网址
        /// </summary>
        public int MsgType { get; set; }

        public int Index
        {
            // -1 when the list was empty, since Load selects the first item only if one exists.
            get { return comboBox.SelectedIndex; }
        }

        public bool IsSave
        {
            get { return cbSave.Checked; }
        }

        public UrlSelect()
        {
            Text = "请选择网址";
            ClientSize = new Size(320, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            label.SetBounds(12, 15, 50, 20);
            comboBox.SetBounds(65, 12, 240, 20);
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            cbSave.SetBounds(65, 42, 240, 20);
            cbSave.Text = "保存为默认, 下次不再提示";
            // Setting DialogResult on the buttons closes the dialog and returns that value without
            // any click handlers.
            var ok = new Button() { Text = "确定", Bounds = new Rectangle(148, 74, 75, 25), DialogResult = DialogResult.OK };
            var cancel = new Button() { Text = "取消", Bounds = new Rectangle(230, 74, 75, 25), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { label, comboBox, cbSave, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            Load += (s, e) =>
            {
                // Read at Load rather than in the constructor, because MsgType is only set after
                // construction.
                label.Text = MsgType == 1 ? "渠道:" : "网址:";
                if (comboBox.Items.Count > 0)
                {
                    // Preselects the first item, so pressing OK without changing anything returns
                    // 0 instead of -1.
                    comboBox.SelectedIndex = 0;
                }
            };
        }
    }
}
