/*
 * Update prompt showing the new version's name, number and release notes. "Update now" opens the
 * download URL and closes with OK; "later" closes with Cancel. Setting IsForce hides both the
 * later button and the window's control box, so the user is offered no way to postpone.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace InsuranceBrowserLib
{
    /// <summary>
    /// 新版本提示: 显示新版本的说明, "立即更新"打开下载地址
    /// </summary>
    public class UpdateNotice : Form
    {
        private readonly Button btnLater = new Button() { Text = "以后再说", DialogResult = DialogResult.Cancel };

        /// <summary>
        /// 强制更新: 不能选择以后再说
        /// </summary>
        public bool IsForce
        {
            get { return !btnLater.Visible; }
            // The property has no backing field of its own; reading it reflects the later button's
            // visibility.
            set { btnLater.Visible = ControlBox = !value; }
        }

        public UpdateNotice(string url, string content, string version, string vname)
        {
            Text = "发现新版本";
            ClientSize = new Size(420, 300);
            StartPosition = FormStartPosition.CenterParent;
            var title = new Label() { Text = "新版本: " + vname + " (v" + version + ")", Dock = DockStyle.Top, Height = 28, Font = new Font(Font, FontStyle.Bold) };
            var text = new TextBox() { Text = content, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            var buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var btnUpdate = new Button() { Text = "立即更新", DialogResult = DialogResult.OK };
            // Process.Start with a URL hands it to the shell, which opens it in the default
            // browser.
            btnUpdate.Click += (s, e) => Process.Start(url);
            buttons.Controls.Add(btnLater);
            buttons.Controls.Add(btnUpdate);
            Controls.Add(text);
            Controls.Add(buttons);
            Controls.Add(title);
        }
    }
}
