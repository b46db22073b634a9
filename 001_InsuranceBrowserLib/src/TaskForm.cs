/*
 * Dialog that opens the platform's task-center page in an embedded browser for the logged-in user.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using InsuranceHelper;

namespace InsuranceBrowserLib
{
    /// <summary>
    /// 任务中心: 平台的任务中心页面
    /// </summary>
    public class TaskForm : Form
    {
        private readonly WebBrowser webBrowser = new WebBrowser();

        public TaskForm()
        {
            Text = "任务中心";
            ClientSize = new Size(900, 600);
            StartPosition = FormStartPosition.CenterParent;
            webBrowser.Dock = DockStyle.Fill;
            webBrowser.ScriptErrorsSuppressed = true;
            Controls.Add(webBrowser);
            var uri = new Uri(MyApplication.CustomizeInfo.ServerUrl);
            // Only the host and port are taken from the configured service URL. The scheme is
            // always http, the path is replaced, and manNo is escaped as a query value.
            Load += (s, e) => webBrowser.Navigate("http://" + uri.Host + ":" + uri.Port + "/portal/taskCenter.do?manNo=" + Uri.EscapeDataString(MyApplication.UserInfo.manNo));
        }
    }
}
