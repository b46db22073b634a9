/*
 * Shows a resizable window whose whole area is a read-only, scrollable text box. Set Msg for the
 * body and Remark for the title, then show it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace InsuranceHelper
{
    /// <summary>
    /// 显示长消息 (如上传失败的详情), 标题为 Remark
    /// </summary>
    public class MsgBox : Form
    {
        private readonly TextBox textBox = new TextBox();

        public string Msg
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public string Remark
        {
            get { return Text; }
            set { Text = value; }
        }

        public MsgBox()
        {
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterParent;
            // Multiline is needed for Dock Fill to give the box the full height. ReadOnly still
            // lets the user select and copy the text.
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.Dock = DockStyle.Fill;
            Controls.Add(textBox);
        }
    }
}
