/*
 * Read-only help window that loads Help.txt from the assembly's embedded resources and shows it in
 * a scrolling text box.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace InsuranceBrowserLib
{
    /// <summary>
    /// 使用帮助: 显示随程序附带的帮助文本 Help.txt
    /// </summary>
    public class HelpWin : Form
    {
        public HelpWin()
        {
            Text = "使用帮助";
            ClientSize = new Size(560, 420);
            StartPosition = FormStartPosition.CenterParent;
            var textBox = new TextBox() { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, BackColor = Color.White };
            using (var reader = new StreamReader(GetType().Assembly.GetManifestResourceStream("InsuranceBrowserLib.Help.txt")))
            {
                // Turning CRLF into LF and then every LF into CRLF leaves every line break as
                // CRLF, which a multiline TextBox needs to break lines.
                textBox.Text = reader.ReadToEnd().Replace("\r\n", "\n").Replace("\n", "\r\n");
            }
            Controls.Add(textBox);
        }
    }
}
