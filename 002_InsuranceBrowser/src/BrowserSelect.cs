/*
 * Small dialog for choosing an external browser executable, either typed in or picked through a
 * file dialog. Result exposes the trimmed path. Enter and Escape map to Open and Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace InsuranceBrowser
{
    /// <summary>
    /// 选择用来打开保险公司网页的浏览器程序; Result 为其路径
    /// </summary>
    public class BrowserSelect : Form
    {
        private readonly TextBox tbPath = new TextBox();

        public string Result
        {
            // Trimmed, so a path made only of spaces counts as empty.
            get { return tbPath.Text.Trim(); }
        }

        public BrowserSelect()
        {
            Text = "选择浏览器";
            ClientSize = new Size(420, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            tbPath.SetBounds(12, 12, 310, 20);
            var browse = new Button() { Text = "浏览...", Bounds = new Rectangle(330, 10, 78, 25) };
            browse.Click += (s, e) =>
            {
                using (var dlg = new OpenFileDialog() { Title = "选择浏览器程序" })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        tbPath.Text = dlg.FileName;
                    }
                }
            };
            var ok = new Button() { Text = "打开", Bounds = new Rectangle(247, 45, 75, 25), DialogResult = DialogResult.OK };
            var cancel = new Button() { Text = "取消", Bounds = new Rectangle(333, 45, 75, 25), DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) =>
            {
                if (Result == "")
                {
                    // Setting DialogResult back to None in the click handler cancels the close
                    // that the button's DialogResult.OK would cause, so an empty path keeps the
                    // dialog open.
                    DialogResult = DialogResult.None;
                }
            };
            Controls.AddRange(new Control[] { tbPath, browse, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
