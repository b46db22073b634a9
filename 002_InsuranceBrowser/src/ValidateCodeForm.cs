using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace InsuranceBrowser
{
    /// <summary>
    /// 输入验证码: 显示验证码图片, 点击图片用 Method 换一张; CodeResult 为输入的验证码
    /// </summary>
    public class ValidateCodeForm : Form
    {
        private readonly PictureBox picture = new PictureBox();
        private readonly TextBox tbCode = new TextBox();

        /// <summary>
        /// 取新的验证码图片
        /// </summary>
        public Func<byte[]> Method { get; set; }

        public string CodeResult
        {
            get { return tbCode.Text.Trim(); }
        }

        public ValidateCodeForm(byte[] bytes)
        {
            Text = "请输入验证码";
            ClientSize = new Size(260, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            picture.SetBounds(12, 12, 120, 40);
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            picture.Cursor = Cursors.Hand;
            picture.Click += (s, e) =>
            {
                if (Method != null)
                {
                    showImage(Method());
                }
            };
            tbCode.SetBounds(140, 22, 108, 20);
            var ok = new Button() { Text = "确定", Bounds = new Rectangle(92, 70, 75, 25), DialogResult = DialogResult.OK };
            var cancel = new Button() { Text = "取消", Bounds = new Rectangle(173, 70, 75, 25), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { picture, tbCode, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            showImage(bytes);
        }

        private void showImage(byte[] bytes)
        {
            if (bytes != null)
            {
                picture.Image = Image.FromStream(new MemoryStream(bytes));
            }
        }
    }
}
