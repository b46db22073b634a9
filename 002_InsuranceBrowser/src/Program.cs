/*
 * Starts CEF, runs one MainForm, and shuts CEF down when that form's message loop ends. With no
 * arguments the form hosts InsuranceAppForm. Otherwise the first argument is URL-decoded and
 * parsed as InsCompInfo, and its CompUrl opens in a ChromiumForm.
 */
using System;
using System.IO;
using System.Web;
using System.Windows.Forms;
using CefSharp;
using InsuranceBrowserLib;
using InsuranceHelper;
using InsuranceHelper.Database;
using InsuranceHelper.WebReference;
using Newtonsoft.Json;

namespace InsuranceBrowser
{
    static class Program
    {
        /// <summary>
        /// 无参数: 出单工作台 (保险应用服务平台页面);
        /// 一个参数 (URL 编码的 InsCompInfo JSON): 在新窗口打开该保险公司
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The cache sits in a fixed folder under the temp path, so cookies and logins persist
            // across runs.
            Cef.Initialize(new CefSettings() { Locale = "zh-CN", CachePath = Path.Combine(Path.GetTempPath(), "InsuranceBrowserCache") });

            if (args.Length == 0)
            {
                ManInfo manInfo = null;
                InsCompInfo insCompInfo = null;
                Customize customize = null;
                compAndChannelResponse[] compAndChannelResponse = null;
                // The ref locals start as null and are not read again after the form closes.
                Application.Run(new MainForm(new InsuranceAppForm(), ref manInfo, ref insCompInfo, ref customize, ref compAndChannelResponse));
            }
            else
            {
                try
                {
                    // A malformed argument shows the parser's message and exits before any window
                    // opens.
                    MyApplication.CurInsCompInfo = JsonConvert.DeserializeObject<InsCompInfo>(HttpUtility.UrlDecode(args[0]));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                // 与在新选项卡打开相同: 登录页填入账号, 并告诉平台客户端
                LoginPage.CanInput = true;
                // Both flags are set before MainForm is built, so they are in place when the first
                // page loads.
                MyApplication.IsUploadPwd = true;
                Application.Run(new MainForm(new ChromiumForm(MyApplication.CurInsCompInfo.CompUrl)));
            }
            // Reached after the main window closes; Cef.Shutdown must run on the same thread that
            // called Cef.Initialize.
            Cef.Shutdown();
        }
    }
}
