using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace InsuranceHelper.Util
{
    /// <summary>
    /// 用平台下发的配置文件 (.ppx) 启动和关闭 Proxifier. 程序路径取自配置 ProxifierPath
    /// </summary>
    public class ProxifierConfig
    {
        private readonly string ppxUrl;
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
                    var path = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(ppxUrl).LocalPath));
                    using (var client = new WebClient())
                    {
                        client.Proxy = new WebProxy();
                        client.DownloadFile(ppxUrl, path);
                    }
                    profilePath = path;
                }
                Process.Start(new ProcessStartInfo(ConfigurationManager.AppSettings["ProxifierPath"], "\"" + profilePath + "\" silent-load") { UseShellExecute = false });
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
