/*
 * Upload and login-fill logic shared by both browser tab kinds. Submit shows a confirmation dialog
 * for the selected insurer, builds a CacheItem from the page HTML and the serialized upload info,
 * and tries Upload. When the upload fails, the item goes into the user's cache so SubmitWin_All
 * can retry it. TakeLoginAccount picks the account to type into a login page and records it as the
 * current account. All of this reads global state from MyApplication.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using ALSAVIA.WinFormUI;
using InsuranceHelper;
using InsuranceHelper.Database;
using InsuranceHelper.WebReference;
using Newtonsoft.Json;

namespace InsuranceBrowserLib
{
    /// <summary>
    /// 浏览器选项卡 (IE 和 Chromium) 共用的保单上传和登录页处理
    /// </summary>
    public static class WebPageHelper
    {
        /// <summary>
        /// 上传页面源码: 先确认上传信息, 再上传到平台; 失败的存入缓存, 留待批量上传
        /// </summary>
        public static void Submit(ZFormChild tab, string html, bool isGongbao)
        {
            var compInfo = MyApplication.CurInsCompInfo;
            if (compInfo == null)
            {
                MessageBox.Show(tab, "请先选择保险公司", "提示");
                return;
            }
            // Only an OK result continues, and BaoDanInfoExt is serialized after the dialog
            // closes, from whatever the dialog leaves in it.
            var submitWin = new SubmitWinForCatch(compInfo.ClientCode);
            submitWin.IsGongbao = isGongbao;
            submitWin.compInfo = compInfo;
            submitWin.BaoDanInfoExt = GetBaoDanInfoExt(compInfo);
            if (submitWin.ShowDialog(tab) != DialogResult.OK)
            {
                return;
            }
            var item = new CacheItem()
            {
                CompName = compInfo.CompName,
                Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                IsGongbao = isGongbao,
                Html = html,
                Json = JsonConvert.SerializeObject(submitWin.BaoDanInfoExt)
            };
            string err;
            if (Upload(item, out err))
            {
                // On success the platform's reply message becomes the dialog text.
                MessageBox.Show(tab, err, "上传成功");
                return;
            }
            // The failed item is appended to the per-user cache, then the main form's checkData
            // runs so it can pick up the new entry.
            new CacheData(MyApplication.UserInfo.manNo).Add(item);
            var mainForm = tab.MdiForm as MainForm;
            if (mainForm != null)
            {
                mainForm.checkData();
            }
            MessageBox.Show(tab, "上传失败: " + err + Environment.NewLine + Environment.NewLine + "数据已保存, 可稍后点击\"批量上传\"重新上传", "提示");
        }

        /// <summary>
        /// 上传一个页面; 返回是否成功, message 为平台的回复或异常信息
        /// </summary>
        public static bool Upload(CacheItem item, out string message)
        {
            try
            {
                using (var service = new CompClientServiceImplService())
                {
                    // An empty WebProxy sends the call directly instead of through the system
                    // default proxy.
                    service.Proxy = new WebProxy();
                    service.Url = MyApplication.CustomizeInfo.ServerUrl;
                    // Gongbao items call saveMore with the same HTML in both page slots; single
                    // items call save. The leading string arguments are sent empty.
                    var rsp = item.IsGongbao ? service.saveMore("", "", item.Html, item.Html, item.Json) : service.save("", item.Html, item.Json);
                    message = rsp.message;
                    // Only reposecode 1 counts as success; any exception, including a connection
                    // failure, becomes false with its message.
                    return rsp.reposecode == 1;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 上传信息: 当前用户为签单员和经办人
        /// </summary>
        private static BaoDanInfoExt GetBaoDanInfoExt(InsCompInfo compInfo)
        {
            // The current user fills both the qdy and the ddy id/name pairs. Client code "lpa" is
            // sent as "pa" and every other code is left unchanged. The print, invoice, standard
            // and dealer fields start empty.
            var man = MyApplication.UserInfo;
            return new BaoDanInfoExt()
            {
                compCode = MyApplication.CustomizeInfo.CompCode,
                userId = man.manId,
                userName = man.name,
                deptId = man.deptId,
                qdyId = man.manId.ToString(),
                qdyName = man.name,
                ddyId = man.manId.ToString(),
                ddyName = man.name,
                companyName = compInfo.CompName,
                companyId = compInfo.CompId,
                clientCode = compInfo.ClientCode == "lpa" ? "pa" : compInfo.ClientCode,
                channelId = compInfo.ChannelId,
                channelName = compInfo.ChannelName,
                onInsuranceNo = "0",
                printNo = "",
                fpNo = "",
                standNo = "",
                dealer = ""
            };
        }

        /// <summary>
        /// 登录页加载后调用: 还可以填入账号时, 返回要填入的账号 (默认账号, 否则第一个),
        /// 它成为当前账号; 需要时把它告诉平台客户端. 不需要填入时返回 null
        /// </summary>
        public static AccountInfo TakeLoginAccount()
        {
            // Returns null when the login-fill flag is off, when no insurer is selected, or when
            // the insurer has no accounts.
            var compInfo = MyApplication.CurInsCompInfo;
            if (!LoginPage.CanInput || compInfo == null || compInfo.UserPwdList == null || compInfo.UserPwdList.Count == 0)
            {
                return null;
            }
            var accountId = new DefaultConfig(MyApplication.UserInfo.manNo).GetDefaultAccountId(compInfo.UrlId);
            // The URL's default account is used while it is still in the list; otherwise the first
            // account is used. Example: default "A2" with list [A1, A2] picks A2, and a default
            // that was removed falls back to A1.
            var account = compInfo.UserPwdList.FirstOrDefault(a => a.AccountID == accountId) ?? compInfo.UserPwdList[0];
            compInfo.AccountInfo = account;
            // Clearing CanInput limits each login opportunity to one fill; later page loads get
            // null until the flag is set again.
            LoginPage.CanInput = false;
            // The account is reported to the platform client once per IsUploadPwd request, and a
            // failure of that call is ignored so the login page is still filled.
            if (MyApplication.IsUploadPwd)
            {
                MyApplication.IsUploadPwd = false;
                try
                {
                    WcfServer.GetSevice().SaveInfo(null, compInfo);
                }
                catch (Exception)
                {
                }
            }
            return account;
        }
    }
}
