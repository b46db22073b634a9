/*
 * Fixed-size, non-resizable dialog that shows the program title and the version string it is
 * given, centered over its owner.
 */
using System.Drawing;
using System.Windows.Forms;

namespace InsuranceBrowserLib
{
    /// <summary>
    /// 关于: 程序名称和版本
    /// </summary>
    public class About : Form
    {
        public About(string version)
        {
            Text = "关于";
            ClientSize = new Size(300, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label() { Text = "出单工作台" + "\r\n\r\n" + "版本: v" + version, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
