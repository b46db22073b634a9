/*
 * Lists every cached upload that failed earlier and retries all of them on one click. Each row
 * carries its CacheItem in Tag. A success is removed from the per-user cache and marked in the
 * status column; a failure shows the platform or exception message. Afterwards the button is
 * enabled only while CacheData.CheckData reports data left, and Handler lets the owner refresh its
 * own state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using InsuranceHelper;

namespace InsuranceBrowserLib
{
    /// <summary>
    /// 批量上传: 重新上传缓存中上传失败的页面, 成功的从缓存删除
    /// </summary>
    public class SubmitWin_All : Form
    {
        /// <summary>
        /// 上传结束后调用
        /// </summary>
        public Action Handler;

        private readonly CacheData cacheData = new CacheData(MyApplication.UserInfo.manNo);
        private readonly ListView listView = new ListView();
        private readonly Button btnUpload = new Button();

        public SubmitWin_All()
        {
            Text = "批量上传";
            ClientSize = new Size(520, 320);
            StartPosition = FormStartPosition.CenterParent;
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.Dock = DockStyle.Fill;
            listView.Columns.Add("保险公司", 160);
            listView.Columns.Add("时间", 150);
            listView.Columns.Add("类型", 80);
            listView.Columns.Add("状态", 110);
            btnUpload.Text = "全部上传";
            btnUpload.Dock = DockStyle.Bottom;
            btnUpload.Click += btnUpload_Click;
            Controls.Add(listView);
            Controls.Add(btnUpload);
            foreach (var item in cacheData.Items)
            {
                listView.Items.Add(new ListViewItem(new[] { item.CompName, item.Time, item.IsGongbao ? "共保" : "单张", "待上传" }) { Tag = item });
            }
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            btnUpload.Enabled = false;
            foreach (ListViewItem row in listView.Items)
            {
                var item = (CacheItem)row.Tag;
                string message;
                // Upload does not throw; any failure comes back as false with the message filled
                // in.
                if (WebPageHelper.Upload(item, out message))
                {
                    cacheData.Remove(item);
                    // SubItems[3] is the status column, the fourth column added in the
                    // constructor.
                    row.SubItems[3].Text = "成功";
                }
                else
                {
                    row.SubItems[3].Text = "失败: " + message;
                }
            }
            btnUpload.Enabled = cacheData.CheckData();
            if (Handler != null)
            {
                Handler();
            }
        }
    }
}
