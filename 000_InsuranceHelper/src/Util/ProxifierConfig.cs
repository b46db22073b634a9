/*
 * Starts and stops an external proxy program. StartProxifier downloads the profile from ppxUrl
 * into the temp folder on the first successful run and reuses that copy later. It then launches
 * the program with the quoted profile path and silent-load. CloseProxifier kills every process
 * with that name. Both show failures in a message box instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace InsuranceHelper.Util
{
    /// <summary>
    /// 用平台下发的配置文件 (.ppx) 启动和关闭 Proxifier. 程序路径取自配置 ProxifierPath (相对路径以程序目录为准)
    /// </summary>
    public class ProxifierConfig
    {
        private readonly string ppxUrl;
        /// <summary>
        /// Set only after DownloadFile succeeds, so a failed download is tried again on the next
        /// start.
        /// </summary>
        private string profilePath;

        public ProxifierConfig(string ppxUrl)
        {
            this.ppxUrl = ppxUrl;
        }

        /// <summary>
        /// 第一次启动时下载配置文件
        /// </summary>
        public void StartProxifier()
        {
            try
            {
                if (profilePath == null)
                {
                    // The file name comes from the URL path, so a URL ending in /cfg/a.ppx saves
                    // to the temp folder as a.ppx, replacing any file of that name.
                    var profile = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(ppxUrl).LocalPath));
                    using (var client = new WebClient())
                    {
                        // An empty WebProxy connects directly, ignoring the default that
                        // ProxySetting may have installed.
                        client.Proxy = new WebProxy();
                        client.DownloadFile(ppxUrl, profile);
                    }
                    profilePath = profile;
                }
                // Path.Combine returns the second path when it is rooted, so an absolute
                // ProxifierPath is used as is.
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppSettings.Get("ProxifierPath"));
                Process.Start(new ProcessStartInfo(path, "\"" + profilePath + "\" silent-load") { UseShellExecute = false });
            }
            catch (Exception ex)
            {
                MessageBox.Show("启动VPN代理失败: " + ex.Message, "提示");
            }
        }

        public void CloseProxifier()
        {
            try
            {
                // The name is matched without the .exe extension.
                foreach (var process in Process.GetProcessesByName("Proxifier"))
                {
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("关闭VPN代理失败: " + ex.Message, "提示");
            }
        }
    }
}
