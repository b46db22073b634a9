/*
 * Lists the accounts of the currently selected insurer URL and lets the user mark one as the
 * default. The initial selection comes from DefaultConfig, keyed by the logged-in user's number.
 * The chosen AccountID is stored under the URL's id and saved at once.
 * WebPageHelper.TakeLoginAccount reads the same setting when it fills a login page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using InsuranceHelper;
using InsuranceHelper.Database;

namespace InsuranceBrowserLib
{
    /// <summary>
    /// 账户管理: 当前保险公司网址的账号, 可设为默认账号
    /// </summary>
    public class AccountMng : Form
    {
        private readonly ListBox listBox = new ListBox();
        /// <summary>
        /// Both fields are captured when the form is built, so the form keeps working on the
        /// insurer that was selected when it opened, even if the selection changes later.
        /// </summary>
        private readonly DefaultConfig defaultConfig = new DefaultConfig(MyApplication.UserInfo.manNo);
        private readonly InsCompInfo compInfo = MyApplication.CurInsCompInfo;

        public AccountMng(string type)
        {
            Text = "账户管理 - " + compInfo.CompName + " - " + compInfo.ChannelName;
            ClientSize = new Size(360, 260);
            StartPosition = FormStartPosition.CenterScreen;
            listBox.Dock = DockStyle.Fill;
            var btnDefault = new Button() { Text = "设为默认账号", Dock = DockStyle.Bottom };
            btnDefault.Click += btnDefault_Click;
            Controls.Add(listBox);
            Controls.Add(btnDefault);
            var defaultId = defaultConfig.GetDefaultAccountId(compInfo.UrlId);
            // A null account list shows an empty box instead of throwing.
            foreach (var account in compInfo.UserPwdList ?? new System.Collections.Generic.List<AccountInfo>())
            {
                var index = listBox.Items.Add(new ComboxItem(account.AccountName + " (" + account.UserName + ")", account.AccountID));
                if (account.AccountID == defaultId)
                {
                    listBox.SelectedIndex = index;
                }
            }
        }

        private void btnDefault_Click(object sender, EventArgs e)
        {
            var item = listBox.SelectedItem as ComboxItem;
            if (item == null)
            {
                MessageBox.Show(this, "请选择账号", "提示");
                return;
            }
            defaultConfig.SetDefaultAccount(compInfo.UrlId, item.Value);
            defaultConfig.Save();
            MessageBox.Show(this, "已设为默认账号: " + item.Text, "提示");
        }
    }
}
