/*
 * Hosts a Chromium browser that shows the server portal's login page and opens insurance company
 * sites for a chosen company id. On Load the form copies the company/channel list, the user and
 * the server settings from MyApplication, builds the browser, and loads the user's saved defaults
 * into defaultConfig. Page script reaches the form through the bound "ClientObject". StartWeb and
 * the context-menu handlers share one path: getCompIndexByCompId finds the company, getCompInfo
 * resolves channel, URL, proxy and accounts (it may prompt and save defaults), and a startWebOn*
 * method opens the result. CompId, set by StartWeb or RightMenu, tells the menu handlers which
 * company they act on.
 */
using CefSharp;
using CefSharp.WinForms;
using InsuranceBrowser.CefHanderCommon;
using InsuranceBrowser.InsuranceBrowser.CefHanderForInsuranceAppForm;
using InsuranceBrowserLib;
using InsuranceHelper;
using InsuranceHelper.Database;
using InsuranceHelper.WebReference;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows.Forms;
using ALSAVIA.WinFormUI;

namespace InsuranceBrowser
{
    /// <summary>
    /// 2015年11月3日 16:52:51
    /// 保险应用服务平台主界面
    /// </summary>
    public partial class InsuranceAppForm : ZFormChild, IInsAppOperation
    {
        /// <summary>
        /// 当前CompId
        /// </summary>
        public int CompId { get; set; }

        /// <summary>
        /// Created in initWeb during Load, so it is null before the form has loaded; GotoInsCenter
        /// and GotoTastCenter use it without a null check.
        /// </summary>
        private ChromiumWebBrowser webBrowser;

        /// <summary>
        /// 用户配置信息
        /// </summary>
        public DefaultConfig defaultConfig;

        /// <summary>
        /// Url文本
        /// </summary>
        public TextBox AddressBar;

        /// <summary>
        /// 主窗口
        /// </summary>
        private MainForm mainForm;
        /// <summary>
        /// 渠道列表
        /// </summary>
        private compAndChannelResponse[] compAndChannelResponse;
        /// <summary>
        /// 用户信息
        /// </summary>
        private ManInfo manInfo;
        /// <summary>
        /// 服务器配置
        /// </summary>
        private Customize customizeInfo;
        /// <summary>
        /// 打开方式的菜单项已挂上选中事件 (菜单每次打开不再重复挂)
        /// </summary>
        private bool defaultOpenHandlersAdded;
        
        /// <summary>
        /// 构造函数
        /// </summary>
        public InsuranceAppForm()
        {
            // Builds only the context menu and form settings; the browser and optional address bar
            // are added later, in InsuranceAppForm_Load.
            InitializeComponent();
        }

        /// <summary>
        /// 当窗体加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsuranceAppForm_Load(object sender, EventArgs e)
        {
            // These three must be copied before initWeb, which reads customizeInfo.ServerUrl and
            // customizeInfo.IsTest.
            this.compAndChannelResponse = MyApplication.CompAndChannelResponse;
            this.manInfo = MyApplication.UserInfo;
            this.customizeInfo = MyApplication.CustomizeInfo;
            initWeb();
            // Any exception from building the per-user config is swallowed, so defaultConfig stays
            // null in that case; StartWeb, getCompInfo and the menu handlers all call into it.
            try
            {
                this.defaultConfig = new DefaultConfig(manInfo.manNo);
            }
            catch
            {
            }

        }
        /// <summary>
        /// 初始化Web
        /// </summary>
        private void initWeb()
        {
            Uri uri = new Uri(customizeInfo.ServerUrl);
            string loginPageUrl = "http://" + uri.Host + ":" + uri.Port + "/portal/zhushouLogin.do";
            webBrowser = new ChromiumWebBrowser(loginPageUrl);
            webBrowser.Dock = DockStyle.Fill;
            this.Controls.Add(webBrowser);
            // Must run after webBrowser is assigned, because the address bar subscribes to
            // webBrowser.AddressChanged.
            addAddressBar();

            webBrowser.DownloadHandler = new DownloadHandler();
            webBrowser.MenuHandler = new MenuHandler();

            //绑定JavaScript对象
            JavaScriptBound jsb = new JavaScriptBound(this);
            // The bound object is given this form, so calls made from page script on
            // "ClientObject" reach this form through it.
            webBrowser.RegisterJsObject("ClientObject", jsb);

            // Handlers are set on the browser after it is added to Controls but before it has any
            // effect on the page.
            webBrowser.KeyboardHandler = new KeyboardHandler();
        }

        /// <summary>
        /// 增加UrlText
        /// </summary>
        private void addAddressBar()
        {
            // The address bar exists only when the server config is a test setup; otherwise
            // AddressBar stays null.
            if (customizeInfo.IsTest)
            {
                AddressBar = new TextBox();
                AddressBar.Dock = DockStyle.Top;
                // Created hidden; pressing Enter in it loads whatever text it holds into the
                // browser.
                AddressBar.Visible = false;
                this.Controls.Add(AddressBar);
                AddressBar.KeyDown += (s, e) =>
                {
                    if (e.KeyCode == Keys.Return)
                    {
                        webBrowser.Load(AddressBar.Text);
                    }
                };
                webBrowser.AddressChanged += (s, e) =>
                {
                    // The address event can arrive off the form's thread, so the TextBox update is
                    // marshalled with Invoke.
                    this.Invoke(new Action(() =>
                    {
                        AddressBar.Text = e.Address;
                    }));
                };
            }
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns></returns>
        public string GetUserInfo()
        {
            string time = getTimeStamp();
            //compcode,username,timestamp,md5编码(password+timestamp)
            string userInfo = customizeInfo.CompCode + "," + manInfo.manNo + "," + time + "," + md5(manInfo.password + time);
            return userInfo;
        }

        /// <summary>
        /// 开始激活网页
        /// </summary>
        /// <param name="compId"></param>
        public void StartWeb(int compId)
        {
            // CompId is stored first because getCompInfo reads it to look up the saved default
            // channel.
            this.CompId = compId;
            int curSelectedComp = -1;
            InsCompInfo compInfo = null;
            curSelectedComp = this.getCompIndexByCompId(this.CompId);//得到选择的保险公司Id
            // A negative index means getCompIndexByCompId found no match and has already shown a
            // message.
            if (curSelectedComp < 0) return;

            compInfo = this.getCompInfo(curSelectedComp);
            // Null means the user cancelled a channel or URL dialog, or the channel has no URLs
            // configured.
            if (compInfo == null) return;

            string openType = defaultConfig.GetDefaultOptionName(compId.ToString());
            CompanyConfig cc = new CompanyConfig();
            cc.UpdateConfig(customizeInfo, compInfo);
            // No saved option opens a new window; a saved value that matches no case falls back to
            // a new tab.
            if (openType != null)
            {
                switch (openType)
                {
                    case "newTab":
                        this.startWebOnNewTab(compInfo);
                        break;
                    case "newWindow":
                        this.startWebOnNewWindow(compInfo); break;
                    case "IEToolBar":
                        this.startWebOnIEToolBar(compInfo);
                        break;
                    case "IE":
                        this.startWebOnIE(compInfo);
                        break;
                    case "defaultBrowser":
                        this.startWebOnDefaultBrowser(compInfo);
                        break;
                    default:
                        this.startWebOnNewTab(compInfo);
                        break;
                }
            }
            else
            {
                this.startWebOnNewWindow(compInfo);
            }
        }

        /// <summary>
        /// 右键菜单
        /// </summary>
        /// <param name="compId"></param>
        public void RightMenu(string compId)
        {
            // int.Parse throws if compId is not a number. CompId is set before the menu shows so
            // every menu handler acts on this company. The menu appears 50 px left of and 40 px
            // above the cursor.
            this.CompId = int.Parse(compId);
            ContextMenu.Show(MousePosition.X - 50, MousePosition.Y - 40);
        }

        /// <summary>
        /// 开始抓单
        /// </summary>
        public void StartCatchPolicy()
        {
            CatchPolicyForm captchForm = new CatchPolicyForm();
            // mainForm is assigned only in InsuranceAppForm_OnFormActive, so this depends on the
            // form having been activated once.
            this.mainForm.AddTableForm(captchForm);
        }

        /// <summary>
        /// 扫描行驶证获取车架号
        /// </summary>
        /// <returns></returns>
        public string GetVehCert()
        {
            string result = string.Empty;
            // Invoke runs the block synchronously on the UI thread, which the ActiveX control
            // needs, so result is filled before the method returns. On any failure a message is
            // shown and an empty string is returned.
            this.Invoke(new Action(() =>
            {
                try
                {
                    string key = "AxVCertificate.AxVehCert.Instance";
                    // The control is kept in Controls under this key, so its assembly is loaded
                    // and the instance created only on the first call.
                    if (!(this.Controls.ContainsKey(key)))
                    {
                        Assembly loaded = System.Reflection.Assembly.LoadFile(Application.StartupPath + "\\AxInterop.VCertificate.dll");
                        AxHost VCert = (AxHost)loaded.CreateInstance("AxVCertificate.AxVehCert");
                        VCert.Name = key;
                        this.Controls.Add(VCert);
                    }
                    // The control's type exists only in the assembly loaded at runtime, so its
                    // properties and method are reached by reflection.
                    Type VCert_Type = this.Controls[key].GetType();
                    object VCert_Object = this.Controls[key];

                    // Both properties are set before ViewBarcodeInfo is invoked; Veh_Tmxx is read
                    // afterwards and becomes the returned text.
                    VCert_Type.GetProperty("Veh_Baud").SetValue(VCert_Object, "9600", null);
                    VCert_Type.GetProperty("Veh_Connect").SetValue(VCert_Object, "COM4", null);
                    VCert_Type.GetMethod("ViewBarcodeInfo").Invoke(VCert_Object, new object[]
                    { 
                         "XXXX-XXXX-XXXX-XXXX"
                    });

                    string ss = VCert_Type.GetProperty("Veh_Tmxx").GetValue(VCert_Object, null).ToString();
                    result = ss;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "请检查是否安装 [机动车合格证打印接口]\r\n\r\n错误详情: " + ex.Message, "错误提示");
                }
            }));
            return result;
        }

        #region 启动添加网页的方法

        /// <summary>
        /// 在新选项卡打开Tab页
        /// </summary>
        /// <param name="compInfo"></param>
        private void startWebOnNewTab(InsCompInfo compInfo)
        {
            // The chosen company becomes the app-wide current one and the shared
            // CompanyConfig.Instance is updated before any page opens.
            MyApplication.CurInsCompInfo = compInfo;
            CompanyConfig.Instance.UpdateConfig(this.customizeInfo, compInfo);
            List<Form> forms = new List<Form>();
            // Only one company's web pages stay open: every MDI child implementing IWebOperation
            // has its cache cleared and is closed and disposed before the new page opens.
            foreach (Form tab in this.mainForm.MdiChildren)
            {
                if (tab is IWebOperation)
                {
                    forms.Add(tab);
                }
            }
            foreach (var form in forms)
            {
                ((IWebOperation)form).ClearCache();
                form.Close();
                form.Dispose();
            }

            // compInfo.Proxy is "host:port", an empty string when the user declined the proxy, or
            // unset when the URL has no proxy host and port.
            ProxySetting.SetProxy(compInfo.Proxy);
            LoginPage.CanInput = true;
            MyApplication.IsUploadPwd = true;

            // The shared config's OpenWebType decides between a Chromium child form and the main
            // form's own tab page.
            if (CompanyConfig.Instance.OpenWebType == CompanyConfig.OpenType.ChromiumTab)
            {
                ChromiumForm cForm = new ChromiumForm(compInfo.CompUrl);
                cForm.Text = "正在加载...";
                this.mainForm.AddTableForm(cForm);
            }
            else
            {
                mainForm.AddTabPage(compInfo.CompUrl);
            }

            mainForm.SetToolBarVisible(true);
            mainForm.SetCompAndChannel(compInfo.CompName + " - " + compInfo.ChannelName);
        }

        /// <summary>
        /// 在新窗口打开Tab页
        /// </summary>
        /// <param name="compInfo"></param>
        private void startWebOnNewWindow(InsCompInfo compInfo)
        {
            CompanyConfig cc = new CompanyConfig();
            cc.UpdateConfig(this.customizeInfo, compInfo);
            // The whole InsCompInfo is serialized to JSON and URL-encoded so it travels as a
            // single command-line argument.
            string insCompInfo = JsonConvert.SerializeObject(compInfo);
            string args = HttpUtility.UrlEncode(insCompInfo);
            // With ChromiumTab another instance of this executable is started; otherwise
            // CppLauncher.exe next to the executable gets the same argument.
            if (cc.OpenWebType == CompanyConfig.OpenType.ChromiumTab)
            {
                Process.Start(System.Windows.Forms.Application.ExecutablePath, args);
            }
            else
            {
                Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = Application.StartupPath + "\\CppLauncher.exe";
                p.StartInfo.Arguments = args;
                p.StartInfo.Verb = "runas";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
            }
        }

        /// <summary>
        /// 在IE工具条上打开Tab页
        /// </summary>
        /// <param name="compInfo"></param>
        private void startWebOnIEToolBar(InsCompInfo compInfo)
        {
            // Company info is saved through the service before StartIE is called, in that order.
            WcfServer.GetSevice().SaveInfo(null, compInfo);
            WcfServer.GetSevice().StartIE(true);
        }
        /// <summary>
        /// 直接打开IE
        /// </summary>
        /// <param name="compInfo"></param>
        private void startWebOnIE(InsCompInfo compInfo)
        {
            // Only the URL is passed to iexplore.exe; accounts and proxy from compInfo are not
            // used here.
            Process.Start("iexplore.exe", compInfo.CompUrl);
        }
        /// <summary>
        /// 在默认浏览器上打开Tab页
        /// </summary>
        /// <param name="compInfo"></param>
        private void startWebOnDefaultBrowser(InsCompInfo compInfo)
        {
            // Process.Start on a URL hands it to the shell, which opens it with the registered
            // default handler.
            Process.Start(compInfo.CompUrl);
        }
        #endregion

        #region 属性选项卡
        /// <summary>
        /// 当窗体获得焦点
        /// </summary>
        private void InsuranceAppForm_OnFormActive()
        {
            // mainForm is resolved from MdiForm on the first activation; other methods use it
            // after that.
            if (mainForm == null) mainForm = this.MdiForm as MainForm;
            if (mainForm != null)
            {
                mainForm.SetToolBarVisible(false);
                // While this form is active the toolbar is hidden and the drop-down shown;
                // OnFormDeactivate hides the drop-down again.
                mainForm.Text = "保险应用服务平台 - [出单工作台]";
                mainForm.SetDropDownVisible(true);
            }
            if (webBrowser != null)
            {
                webBrowser.Select();
            }
        }
        /// <summary>
        /// 当窗体失去焦点
        /// </summary>
        private void InsuranceAppForm_OnFormDeactivate()
        {
            // Relies on mainForm having been set by an earlier activation.
            mainForm.SetDropDownVisible(false);
        }
        /// <summary>
        /// 当窗体关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsuranceAppForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Every close request is cancelled, so this form stays open together with its browser
            // and loaded page.
            e.Cancel = true;
        }
        #endregion

        /// <summary>
        /// 跳转任务中心
        /// </summary>
        public void GotoInsCenter()
        {
            this.Select();
            // Runs a function the loaded page defines; ExecuteScriptAsync does not wait for it or
            // return its result.
            this.webBrowser.ExecuteScriptAsync("helperapi_gotoIns();");
        }

        /// <summary>
        /// 跳转任务中心的对应列表
        /// </summary>
        /// <param name="taskId_insId"></param>
        public void GotoTastCenter(string taskId_insId)
        {
            this.Select();
            // JavaScriptStringEncode escapes the value so a quote or backslash in it cannot end
            // the single-quoted script literal.
            this.webBrowser.ExecuteScriptAsync("refeshManualQuotePage('" + HttpUtility.JavaScriptStringEncode(taskId_insId) + "')");
        }

        #region

         /// <summary>
        /// 得到当选则的Index
        /// </summary>
        /// <param name="compId"></param>
        /// <returns></returns>
        int getCompIndexByCompId(int compId)
        {
            // Pairs each company with its array position, keeps those whose compId matches, and
            // takes the first. When nothing matches (or the list is null) First throws, the
            // message is shown on the UI thread, and -1 is returned. With duplicate compIds the
            // first position wins.
            int index = -1;
            try
            {
                index = (from comp in compAndChannelResponse
                         select new
                         {
                             index = Array.IndexOf(compAndChannelResponse, comp),
                             compId = comp.compId,
                         } into w
                         where w.compId == compId
                         select w.index).First();
            }
            catch
            {
                this.Invoke(new Action(() =>
                {
                    MessageBox.Show(this, "请退出'出单工作台'重新登录再试", "提示");
                }));
            }
            return index;
        }

        /// <summary>
        /// 得到InsuranteCompInfo
        /// </summary>
        /// <param name="curSelectedComp"></param>
        /// <returns></returns>
        InsCompInfo getCompInfo(int curSelectedComp)
        {
            compAndChannelResponse[] comps = this.compAndChannelResponse;
            // The caller must pass an index from getCompIndexByCompId; it is used unchecked
            // against the array.
            channelResponse[] channels = this.compAndChannelResponse[curSelectedComp].channelList;
            channelResponse channel = null;

            // With several channels the saved default channel (by channelId string) is tried
            // first; if none is saved or it no longer matches, the user picks from a dialog.
            if (channels.Length > 1)
            {
                string defaultChannel = defaultConfig.GetDefaultChannelId(CompId.ToString());
                if (defaultChannel != null)
                {
                    try
                    {
                        channel = (from x in channels where x.channelId.ToString() == defaultChannel select x).First();
                    }
                    catch { }
                }
                if (channel == null)
                {
                    UrlSelect dlg = new UrlSelect();
                    dlg.MsgType = 1;
                    dlg.Text = "请选择渠道";
                    for (int i = 0; i < channels.Length; i++)
                    {
                        // Each combo entry carries its array position, and dlg.Index is used as an
                        // index into channels, so the entries must be added in array order.
                        dlg.comboBox.Items.Add(new ComboxItem(channels[i].channelName, Convert.ToString(i)));
                    }
                    dlg.ShowDialog(this.Parent);
                    // Cancelling the dialog returns null, which every caller treats as a silent
                    // stop.
                    if (dlg.DialogResult != System.Windows.Forms.DialogResult.OK)
                    {
                        dlg.Dispose();
                        return null;
                    }
                    channel = channels[dlg.Index];
                    // Only when the user ticks save is the choice written to defaultConfig and
                    // saved to disk at once.
                    if (dlg.IsSave)
                    {
                        defaultConfig.SetDefaultChannel(CompId.ToString(), channel.channelId.ToString());
                        defaultConfig.Save();
                    }
                    dlg.Dispose();
                }
            }
            else
            {
                channel = channels[0];
            }

            InsCompInfo newInfo = new InsCompInfo()
            {
                CompId = comps[curSelectedComp].compId,
                OriginalClientCode = comps[curSelectedComp].iconCode,
                CompName = comps[curSelectedComp].compName,
                HasBkNo = comps[curSelectedComp].hasBkNo,
                HasBzNo = comps[curSelectedComp].hasBzNo,
                HasFpNo = comps[curSelectedComp].hasFpNo,
                HasYsNo = comps[curSelectedComp].hasYsNo,
                ItemMatchType = comps[curSelectedComp].itemMatchType,
                ChannelId = channel.channelId,
                ChannelName = channel.channelName
            };
            insurDetailInfo[] details = channel.detail;
            // No URL rows for the channel means nothing can be opened: a message is shown and null
            // returned.
            if (details == null || details.Length == 0)
            {
                MessageBox.Show("未配置保险公司网址, 请到保险应用服务平台/基础信息设置/保险公司管理, 选中该保险公司-->点击修改-->添加网址", "提示");
                return null;
            }
            // Detail rows repeat URL fields once per account; grouping by every URL field
            // collapses them so each distinct URL appears once. Three rows with the same URL
            // fields and different accounts give one entry.
            var urlGroup = (from x in details
                            group x by new { x.id, x.urlName, x.compUrls, x.clientCode, x.proxyIp, x.port } into g
                            select new { key = g.Key });

            var result = urlGroup.ToArray();
            int url_Count = urlGroup.Count();
            if (url_Count == 0)
            {
                return null;
            }

            int index = 0;
            // With a saved URL id that matches, that URL is used; with a saved id that matches
            // nothing, index stays 0 and the first URL is used without asking. The dialog appears
            // only when no URL id is saved.
            if (url_Count > 1)
            {
                string urlid = defaultConfig.GetDefaultUrlId(newInfo.ChannelId.ToString());
                if (!string.IsNullOrEmpty(urlid))
                {
                    var third = (from item in result
                                 select new { indexer = Array.IndexOf(result, item), id = item.key.id }
                         into w
                                 where w.id == urlid
                                 select w);
                    if (third.Count() > 0)
                    {
                        index = third.First().indexer;
                    }
                }
                else
                {
                    UrlSelect urlSelect = new UrlSelect();
                    for (int i = 0; i < url_Count; i++)
                    {
                        urlSelect.comboBox.Items.Add(new ComboxItem(result[i].key.urlName, Convert.ToString(i)));
                    }
                    urlSelect.ShowDialog(this.Parent);
                    if (urlSelect.DialogResult != System.Windows.Forms.DialogResult.OK)
                    {
                        urlSelect.Dispose();
                        return null;
                    }
                    index = urlSelect.Index;
                    if (urlSelect.IsSave)
                    {
                        defaultConfig.SetDefaultUrl(newInfo.ChannelId.ToString(), result[index].key.id);
                        defaultConfig.Save();
                    }
                    urlSelect.Dispose();
                }
            }
            string u = result[index].key.compUrls;
            // Removes every "amp;" in the URL, so "a=1&amp;b=2" becomes "a=1&b=2".
            if (u.Contains("amp;"))
            {
                u = u.Replace("amp;", "");
            }
            newInfo.CompUrl = u;
            newInfo.UrlId = result[index].key.id;
            newInfo.ClientCode = result[index].key.clientCode;

            //代理处理
            string ph = result[index].key.proxyIp;
            string p = result[index].key.port;
            // A proxy is offered only when both host and port are non-empty; Yes stores trimmed
            // "host:port", No stores an empty string.
            if (!string.IsNullOrEmpty(ph) && !string.IsNullOrEmpty(p))
            {
                DialogResult dialog = MessageBox.Show(this.Parent, "是否连接服务器VPN代理?\r\n\r\n如果本机本身能使用VPN, 请点击\"否\"", "提示", MessageBoxButtons.YesNo);
                if (dialog == DialogResult.Yes)
                {
                    newInfo.Proxy = ph.Trim() + ":" + p.Trim();
                }
                else
                {
                    newInfo.Proxy = "";
                }
            }

            // Accounts are the rows of the chosen URL with non-empty accId and username, grouped
            // so repeated rows give one account each.
            var users = (from x in details
                         where x.id == result[index].key.id && !string.IsNullOrEmpty(x.accId) && !string.IsNullOrEmpty(x.username)
                         group x by new { x.accId, x.accountName, x.username, x.password, x.macAddr, x.seesionInfo } into g
                         select new { key = g.Key });

            List<AccountInfo> userpwds = new List<AccountInfo>();
            foreach (var item in users)
            {
                AccountInfo acc = new AccountInfo();
                acc.UserName = item.key.username;
                acc.Password = item.key.password;
                acc.MacAddress = item.key.macAddr;
                acc.AccountName = item.key.accountName;
                acc.AccountID = item.key.accId;

                // An account without a display name shows its user name, and a null password
                // becomes an empty string.
                if (string.IsNullOrEmpty(acc.AccountName))
                {
                    acc.AccountName = acc.UserName;
                }
                if (acc.Password == null)
                {
                    acc.Password = "";
                }
                userpwds.Add(acc);
            }
            newInfo.UserPwdList = userpwds;

            return newInfo;
        }
        #endregion

        /// <summary>
        /// 528 is WM_PARENTNOTIFY, which reaches this window when a child window is created,
        /// destroyed or clicked, so pressing inside the browser closes an open context menu before
        /// default processing.
        /// </summary>
        protected override void DefWndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 528://WM_PARENTNOTIFY
                    {
                        if (ContextMenu.Visible)
                        {
                            ContextMenu.Close();
                        }
                    }
                    break;
            }
            base.DefWndProc(ref m);
        }

        private void menuDefaultChannel_DropDownOpening(object sender, EventArgs e)
        {
            // The submenu is built only when empty; ContextMenu_Closing clears it, so it is
            // rebuilt from the current CompId and saved defaults each time the menu opens. It
            // nests channel, URL, then account, each level with a disabled header and a clear
            // item.
            if (this.menuDefaultChannel.DropDownItems.Count == 0)
            {
                //0.Comps 1.Channels 2.Urls 3.Accouts
                int curSelectedComp = getCompIndexByCompId(CompId);//得到选择的保险公司Id
                if (curSelectedComp < 0)
                {
                    return;
                }
                channelResponse[] channels = compAndChannelResponse[curSelectedComp].channelList;
                // The header is also a ToolStripMenuItem, so the sibling loops below can cast
                // every item, and they uncheck it harmlessly.
                this.menuDefaultChannel.DropDownItems.Add("选择默认渠道:").Enabled = false;

                string defaultChannel = defaultConfig.GetDefaultChannelId(CompId.ToString());
                foreach (var channel in channels)
                {
                    var channelItem = this.menuDefaultChannel.DropDownItems.Add(channel.channelName) as ToolStripMenuItem;
                    if (channel.channelId.ToString() == defaultChannel)
                    {
                        channelItem.Checked = true;
                    }
                    else
                    {
                        channelItem.Checked = false;
                    }
                    channelItem.CheckOnClick = true;
                    // Checking an item unchecks its siblings and records it as the default;
                    // unchecking records nothing, only the clear items remove a default.
                    channelItem.CheckedChanged += (a, b) =>
                    {
                        if (channelItem.Checked)
                        {
                            foreach (ToolStripMenuItem item in this.menuDefaultChannel.DropDownItems)
                            {
                                if (item != channelItem)
                                {
                                    item.Checked = false;
                                }
                            }
                            // The change is held in defaultConfig in memory and written by Save in
                            // ContextMenu_Closing.
                            defaultConfig.SetDefaultChannel(this.CompId.ToString(), channel.channelId.ToString());
                        }
                    };
                    channelItem.DropDownItems.Add("选择默认网址:").Enabled = false;

                    var details = channel.detail;
                    if (details == null || details.Length == 0)
                    {
                        MessageBox.Show("未配置保险公司网址, 请到保险应用服务平台/基础信息设置/保险公司管理, 选中该保险公司-->点击修改-->添加网址", "提示");
                        // The channel keeps only its header submenu; the message shows once for
                        // each such channel during the build.
                        continue;
                    }
                    var urlGroup = (from x in details
                                    group x by new { x.id, x.urlName, x.compUrls, x.clientCode, x.proxyIp, x.port } into g
                                    select new { key = g.Key });
                    string defaultUrl = defaultConfig.GetDefaultUrlId(channel.channelId.ToString());
                    foreach (var url in urlGroup)
                    {
                        var urlItem = channelItem.DropDownItems.Add(url.key.urlName) as ToolStripMenuItem;
                        if (url.key.id.ToString() == defaultUrl)
                        {
                            urlItem.Checked = true;
                        }
                        else
                        {
                            urlItem.Checked = false;
                        }
                        urlItem.CheckOnClick = true;
                        urlItem.CheckedChanged += (a, b) =>
                        {
                            if (urlItem.Checked)
                            {
                                foreach (ToolStripMenuItem item in channelItem.DropDownItems)
                                {
                                    if (item != urlItem)
                                    {
                                        item.Checked = false;
                                    }
                                }
                                defaultConfig.SetDefaultUrl(channel.channelId.ToString(), url.key.id);
                            }
                        };

                        urlItem.DropDownItems.Add("选择默认密码:").Enabled = false;

                        // Unlike getCompInfo, this list does not require a non-empty username and
                        // does not group by session info.
                        var users = (from x in details
                                     where x.id == url.key.id && !string.IsNullOrEmpty(x.accId)
                                     group x by new { x.accId, x.accountName, x.username, x.password, x.macAddr } into g
                                     select new { key = g.Key });
                        // The default account is keyed by URL id, the default URL by channel id,
                        // the default channel by company id.
                        string defaultAccount = defaultConfig.GetDefaultAccountId(url.key.id);
                        foreach (var user in users)
                        {
                            var passItem = urlItem.DropDownItems.Add(user.key.accountName) as ToolStripMenuItem;
                            if (user.key.accId.ToString() == defaultAccount)
                            {
                                passItem.Checked = true;
                            }
                            else
                            {
                                passItem.Checked = false;
                            }
                            passItem.CheckOnClick = true;
                            passItem.CheckedChanged += (a, b) =>
                            {
                                if (passItem.Checked)
                                {
                                    foreach (ToolStripMenuItem item in urlItem.DropDownItems)
                                    {
                                        if (item != passItem)
                                        {
                                            item.Checked = false;
                                        }
                                    }
                                    defaultConfig.SetDefaultAccount(url.key.id, user.key.accId);
                                }
                            };
                        }
                        urlItem.DropDownItems.Add("清除默认密码", Properties.Resources.close).Click += (a, b) =>
                        {
                            defaultConfig.ClearDefaultAccount(url.key.id);
                        };
                    }
                    channelItem.DropDownItems.Add("清除默认网址", Properties.Resources.close).Click += (a, b) =>
                    {
                        defaultConfig.ClearDefaultUrl(channel.channelId.ToString());
                    };
                }
                menuDefaultChannel.DropDownItems.Add("清除默认渠道", Properties.Resources.close).Click += (a, b) =>
                {
                    defaultConfig.ClearDefaultChannel(CompId.ToString());
                };
            }
        }

        private void ContextMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Runs on every close, whatever the reason, discarding the built submenu and saving
            // all default changes made through the menu.
            menuDefaultChannel.DropDownItems.Clear();
            defaultConfig.Save();
        }

        private void menuDefaultOpen_DropDownOpening(object sender, EventArgs e)
        {
            // The item whose Tag equals the saved option is checked; with nothing saved none is
            // checked, while StartWeb treats that case as a new window.
            string openType = defaultConfig.GetDefaultOptionName(CompId.ToString());
            foreach (ToolStripMenuItem item in menuDefaultOpen.DropDownItems)
            {
                if ((string)item.Tag == openType)
                {
                    item.Checked = true;
                }
                else
                {
                    item.Checked = false;
                }
                // The flag keeps the handlers from being attached again on later openings, which
                // would stack duplicate handlers.
                if (defaultOpenHandlersAdded)
                {
                    continue;
                }
                // On later openings, the Checked assignment above fires this handler for the saved
                // item, which re-saves the same option.
                item.CheckedChanged += (a, b) =>
                {
                    if (item.Checked)
                    {
                        foreach (ToolStripMenuItem eitem in menuDefaultOpen.DropDownItems)
                        {
                            if (eitem != item)
                            {
                                eitem.Checked = false;
                            }
                        }
                        defaultConfig.SetDefaultOption(CompId.ToString(), ((string)item.Tag));
                    }
                };
            }
            defaultOpenHandlersAdded = true;
        }

        private void menuNewWindow_Click(object sender, EventArgs e)
        {
            // The menu handlers all resolve the company and its info the same way as StartWeb,
            // then open in one fixed way and ignore the saved open option.
            int curSelectedComp = getCompIndexByCompId(CompId);//得到选择的保险公司Id
            if (curSelectedComp < 0)
            {
                return;
            }
            InsCompInfo compInfo = getCompInfo(curSelectedComp);
            if (compInfo == null)
            {
                return;
            }
            startWebOnNewWindow(compInfo);
        }

        private void menuStartIEToolBar_Click(object sender, EventArgs e)
        {
            int curSelectedComp = getCompIndexByCompId(CompId);//得到选择的保险公司Id
            if (curSelectedComp < 0)
            {
                return;
            }
            InsCompInfo compInfo = getCompInfo(curSelectedComp);
            if (compInfo == null)
            {
                return;
            }
            startWebOnIEToolBar(compInfo);
            // The main form is minimized only after the launch request has been sent.
            WindowsApi.ShowWindow(this.mainForm.Handle, 2);//最小化保险工作台
        }

        private void menuStartIE_Click(object sender, EventArgs e)
        {
            int curSelectedComp = getCompIndexByCompId(CompId);//得到选择的保险公司Id
            if (curSelectedComp < 0)
            {
                return;
            }
            InsCompInfo compInfo = getCompInfo(curSelectedComp);
            if (compInfo == null)
            {
                return;
            }
            startWebOnIE(compInfo);
        }

        private void menuStartDefaultBrowser_Click(object sender, EventArgs e)
        {
            int curSelectedComp = getCompIndexByCompId(CompId);//得到选择的保险公司Id
            if (curSelectedComp < 0)
            {
                return;
            }
            InsCompInfo compInfo = getCompInfo(curSelectedComp);
            if (compInfo == null)
            {
                return;
            }
            startWebOnDefaultBrowser(compInfo);
        }

        private void memuMore_Click(object sender, EventArgs e)
        {
            BrowserSelect dlg = new BrowserSelect();
            dlg.ShowDialog(this.Parent);
            // The chosen browser is read before the dialog is disposed; it is later started as the
            // program with the URL as its argument.
            string browser = dlg.Result;
            dlg.Dispose();
            if (dlg.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            int curSelectedComp = getCompIndexByCompId(CompId);//得到选择的保险公司Id
            if (curSelectedComp < 0)
            {
                return;
            }
            InsCompInfo info = getCompInfo(curSelectedComp);
            if (info == null)
            {
                return;
            }
            Process.Start(browser, info.CompUrl);
        }

        private string getTimeStamp()
        {
            // Milliseconds since the Unix epoch in UTC, as a whole-number string; 1.5 seconds
            // after the epoch gives "1500".
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
        }

        private string md5(string str)
        {
            // Encoding.Default is the system's ANSI code page on .NET Framework, so the hash
            // depends on that code page for non-ASCII text.
            Byte[] rawData = System.Text.Encoding.Default.GetBytes(str);

            MD5 md5 = new MD5CryptoServiceProvider();
            Byte[] encodedData = md5.ComputeHash(rawData);

            // BitConverter writes uppercase hex pairs joined by dashes; removing the dashes leaves
            // 32 hex characters, for example bytes 0A FF becoming "0AFF".
            return BitConverter.ToString(encodedData).Replace("-", "");
        }
    }
}
