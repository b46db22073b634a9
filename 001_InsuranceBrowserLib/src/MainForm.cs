/*
 * Hosts the main MDI window, which shows either a browser child for one insurance company site or
 * an embedded app form, and exchanges window handles and WM_COPYDATA messages with a companion
 * window through WcfServer.GetSevice(). The constructor used picks the mode: a Chrome child, an
 * app child, or a URL-encoded JSON company description parsed into MyApplication.CurInsCompInfo.
 * Load waits 500 ms and then runs onFormLoad. If the service reports a client handle, onFormLoad
 * pulls user and settings and opens the company site with its proxy; with no company it registers
 * this window's handle, hosts the app form and starts Proxifier. Toolbar buttons act on the
 * selected child, and a side panel lists policy upload records kept through PolicyRecordUtil.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using InsuranceBrowserLib.Properties;
using InsuranceHelper;
using InsuranceHelper.Database;
using InsuranceHelper.Util;
using InsuranceHelper.WebReference;
using Newtonsoft.Json;
using ALSAVIA.WinFormUI;
using Timer = System.Windows.Forms.Timer;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Web;

namespace InsuranceBrowserLib
{
    public partial class MainForm : ZFormMdi
    {
        /// <summary>
        /// Raw startup payload as passed in; getStartInfo does the parsing.
        /// </summary>
        private string args;

        /// <summary>
        /// While false, FormClosing cancels every close; MainForm_OnCloseBoxClick sets it back to
        /// true.
        /// </summary>
        public bool CanClose = true;

        /// <summary>
        /// Set only by the app-mode constructor; a non-null value selects the app-mode paths in
        /// onFormLoad's fallback, FormClosing and startOrCloseVpn.
        /// </summary>
        private ZFormChild insAppForm;
        /// <summary>
        /// When set, onFormLoad hosts this form instead of creating a new browser tab.
        /// </summary>
        private ZFormChild chromeForm;

        /// <summary>
        /// Created only in onFormLoad's branch for no current company, which is the branch that
        /// also hosts insAppForm; later start and close calls use this instance.
        /// </summary>
        ProxifierConfig proxifierConfig;

        public MainForm(ZFormChild chromeForm)
        {
            InitializeComponent();
            this.chromeForm = chromeForm;
        }

        /// <summary>
        /// The ref parameters are overwritten with the current MyApplication values so the caller
        /// gets them back; insCompInfo is left as the caller passed it.
        /// </summary>
        public MainForm(ZFormChild insAppForm, ref ManInfo manInfo, ref InsCompInfo insCompInfo, ref Customize customize, ref compAndChannelResponse[] compAndChannelResponse)
        {
            InitializeComponent();
            this.insAppForm = insAppForm;
            manInfo = MyApplication.UserInfo;
            customize = MyApplication.CustomizeInfo;
            compAndChannelResponse = MyApplication.CompAndChannelResponse;
        }

        /// <summary>
        /// Parsing runs in the constructor so CurInsCompInfo is already set when onFormLoad checks
        /// it.
        /// </summary>
        public MainForm(string args)
        {
            InitializeComponent();
            this.args = args;
            getStartInfo(args);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The toolbar starts hidden; SetToolBarVisible shows it later.
            panelTop.Visible = false;

            // One-shot timer: it stops before calling onFormLoad, so a message box shown during
            // loading cannot let a second tick run onFormLoad again, and it then disposes itself.
            var timer = new Timer();
            timer.Interval = 500;
            timer.Tick += (a, b) =>
            {
                timer.Stop();
                onFormLoad();
                timer.Dispose();
                timer = null;
            };
            timer.Start();
        }

        /// <summary>
        /// Does nothing unless isStarted succeeds; otherwise it loads shared data and then picks
        /// company mode or app mode by whether CurInsCompInfo is set.
        /// </summary>
        private void onFormLoad()
        {
            //如果已经打开
            if (isStarted())
                onInitData();
            else return;

            if (MyApplication.CurInsCompInfo != null)
            {
                // The company proxy is applied before the first page is opened.
                ProxySetting.SetProxy(MyApplication.CurInsCompInfo.Proxy);

                lbCompAndChannel.Text = MyApplication.CurInsCompInfo.CompName + " - " + MyApplication.CurInsCompInfo.ChannelName;
                // A Chrome child given to the constructor takes precedence over creating a browser
                // tab for CompUrl.
                if (chromeForm != null)
                {
                    AddTableForm(chromeForm);
                }
                else AddTabPage(MyApplication.CurInsCompInfo.CompUrl);
                DropDwon = false;

                // Passes the current settings and company to CompanyConfig once the page has been
                // added.
                CompanyConfig.Instance.UpdateConfig(MyApplication.CustomizeInfo, MyApplication.CurInsCompInfo);
            }
            else
            {
                // Registers this window as the browser handle; failure is ignored so the app form
                // is still hosted.
                try
                {
                    WcfServer.GetSevice().SaveInsuranceBrowserHandle(Handle);
                }
                catch (Exception)
                {
                }
                AddTableForm(insAppForm);
                DropDwon = true;

                // The Proxifier profile is chosen by the customer code in CustomizeInfo.
                var ppxPath = "http://download.example:33380/Proxifier/" + MyApplication.CustomizeInfo.CompCode + ".ppx";
                proxifierConfig = new ProxifierConfig(ppxPath);
                proxifierConfig.StartProxifier();
            }
        }

        /// <summary>
        /// True only when the service answers with a nonzero client handle; an exception or a zero
        /// handle both count as not started.
        /// </summary>
        private bool isStarted()
        {
            try
            {
                var insAppHandle = WcfServer.GetSevice().GetClientHandle();
                if (insAppHandle != IntPtr.Zero)
                {
                    return true;
                }
            }
            catch
            { }

            return false;
        }


        /// <summary>
        /// The text is URL-decoded before JSON deserialization, so "%7B" becomes "{". On any
        /// failure the message is shown and CurInsCompInfo keeps its earlier value.
        /// </summary>
        private void getStartInfo(string args)
        {
            try
            {
                var js = new JsonSerializer();

                var str = new StringReader(HttpUtility.UrlDecode(args));
                var obj = js.Deserialize(new JsonTextReader(str), typeof(InsCompInfo));

                MyApplication.CurInsCompInfo = obj as InsCompInfo;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// GetInfo fills the three locals through ref; only non-null results replace the
        /// MyApplication values, while CompAndChannelResponse is replaced unconditionally. Labels
        /// and checkData run only when both user and settings came back.
        /// </summary>
        private void onInitData()
        {
            try
            {
                ManInfo manInfo = null;
                InsCompInfo insCompInfo = null;
                Customize customize = null;
                WcfServer.GetSevice().GetInfo(ref manInfo, ref insCompInfo, ref customize);
                MyApplication.CompAndChannelResponse = WcfServer.GetSevice().GetCompAndChannelResponse();

                if (manInfo != null)
                {
                    MyApplication.UserInfo = manInfo;
                }
                if (customize != null)
                {
                    MyApplication.CustomizeInfo = customize;
                }

                if (manInfo != null && customize != null)
                {
                    lbUser.Text = MyApplication.UserInfo.name + " _ " + MyApplication.CustomizeInfo.CompCode;
                    lbVersion.Text = "v" + MyApplication.CustomizeInfo.Version;
                    checkData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "异常");
            }
        }

        /// <summary>
        /// Sizes the lbSplit spacer so that the items after it sit at the right edge of the
        /// toolbar.
        /// </summary>
        private void panelTopSizeChange()
        {
            var total = 0;
            // Sums width plus horizontal margin of every item but the spacer, btnSubmitAll
            // included even when hidden.
            foreach (ToolStripItem item in toolStrip.Items)
            {
                if (item.Name == "lbSplit")
                {
                    continue;
                }
                total += item.Width + item.Margin.Horizontal;
            }
            var btnSubmitAllWidth = btnSubmitAll.Width;
            var result = toolStrip.Width - total - 1;
            // The hidden upload-all button is added back. Example: toolbar 1018 wide, other items
            // totalling 800, btnSubmitAll 76 wide with margin 5+0: 1018-800-1 = 217, then 217+81 =
            // 298 for the spacer.
            if (!btnSubmitAll.Visible)
            {
                result = result + btnSubmitAll.Width + btnSubmitAll.Margin.Horizontal;
            }
            // A negative remainder means the items overflow; the spacer then falls back to 5
            // pixels.
            if (result >= 0)
            {
                lbSplit.Width = result;
            }
            else
            {
                lbSplit.Width = 5;
            }
            // When the spacer is at its minimum, hiding and re-showing the toolbar makes it lay
            // out its items again.
            if (toolStrip.Visible && lbSplit.Width <= 5)
            {
                toolStrip.Visible = false;
                toolStrip.Visible = true;
            }
        }

        /// <summary>
        /// The browser control type comes from AppSettings.UseCsExWB.
        /// </summary>
        public void AddTabPage(string url)
        {
            ZFormChild child = null;
            if (AppSettings.Instance.UseCsExWB)
                child = new CsExWBForm(url);
            else
                child = new AxWebBrowserForm(url);

            // Placeholder title shown until the page sets its own.
            child.Text = "正在加载...";

            AddTableForm(child);
        }

        /// <summary>
        /// The buttons show only a background image, so the gray images mark the disabled state
        /// alongside Enabled.
        /// </summary>
        public void SetButtons(bool canBack, bool canForward)
        {
            btnBack.Enabled = canBack;
            if (canBack)
            {
                btnBack.BackgroundImage = Resources.back;
            }
            else
            {
                btnBack.BackgroundImage = Resources.back_gray;
            }
            btnForward.Enabled = canForward;
            if (canForward)
            {
                btnForward.BackgroundImage = Resources.forward;
            }
            else
            {
                btnForward.BackgroundImage = Resources.forward_gray;
            }
        }

        public void SetToolBarVisible(bool visible)
        {
            // Acts only on a real change, so the spacer is recomputed once per toggle.
            if (visible!=panelTop.Visible)
            {
                panelTop.Visible = visible;
                panelTopSizeChange();
            }
        }

        public void SetCompAndChannel(string str)
        {
            lbCompAndChannel.Text = str;
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            panelTopSizeChange();
        }

        private void lbCompAndChannel_TextChanged(object sender, EventArgs e)
        {
            panelTopSizeChange();
        }

        private void panelTop_Resize(object sender, EventArgs e)
        {
            panelTopSizeChange();
        }

        /// <summary>
        /// Each navigation handler casts SelectedChild to IWebOperation, so the selected child must
        /// implement it or the cast throws.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            ((IWebOperation)SelectedChild).GoBack();
        }

        private void btnForward_Click(object sender, EventArgs e)
        {
            ((IWebOperation)SelectedChild).GoForward();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            ((IWebOperation)SelectedChild).Refresh();
        }

        private void btnRunScript_Click(object sender, EventArgs e)
        {
            ((IWebOperation)SelectedChild).RunScript();
        }

        /// <summary>
        /// Returns the session to the company home page: the selected child navigates there, Chrome
        /// non-popups follow, and the other browser children are closed.
        /// </summary>
        private void btnGoHmoe_Click(object sender, EventArgs e)
        {
            if (MyApplication.CurInsCompInfo == null)
            {
                MessageBox.Show("请先选择保险公司", "提示");
                return;
            }

            // Both flags are set before navigation starts.
            LoginPage.CanInput = true;
            MyApplication.IsUploadPwd = true;
            ((IWebOperation)SelectedChild).Navigate(MyApplication.CurInsCompInfo.CompUrl);

            // Forms are only collected during the scan and closed afterwards.
            var removeChildList = new List<Form>();
            foreach (Form form in MdiChildren)
            {
                var webOp = form as IWebOperation;
                if (webOp != null)
                {
                    if (webOp.IsChrome)
                    {
                        // Chrome popups are closed rather than navigated; non-Chrome children are
                        // closed unless they are the selected one.
                        if (!webOp.IsChromePopup)
                        {
                            webOp.Navigate(MyApplication.CurInsCompInfo.CompUrl);
                        }
                        else
                        {
                            removeChildList.Add(form);
                        }
                    }
                    else if(form!= SelectedChild)
                    {
                        removeChildList.Add(form);
                    }
                }
            }
            foreach (var form in removeChildList)
            {
                form.Close();
                form.Dispose();
            }
        }

        /// <summary>
        /// Brings the registered browser window forward and asks it to show its company center.
        /// </summary>
        private void lbCompAndChannel_Click(object sender, EventArgs e)
        {
            var insAppHandle = WcfServer.GetSevice().GetInsuranceBrowserHandle();

            if (insAppHandle != IntPtr.Zero)
            {
                // Only when that handle is another window is this one minimized and the other
                // maximized (show commands 2 and 3).
                if (Handle != insAppHandle)
                {
                    WindowsApi.ShowWindow(Handle, 2);
                    WindowsApi.ShowWindow(insAppHandle, 3);
                }
                
                // WM_COPYDATA with code 0 and no payload; the receiver's DefWndProc then calls
                // GotoInsCenter on its first IInsAppOperation child.
                var data = new WindowsApi.COPYDATASTRUCT();
                data.dwData = new IntPtr(0);
                data.lpData = null;
                data.cData = 0;
                WindowsApi.SendMessage(insAppHandle, 0x4A, 0, ref data);
            }
        }

        private void btnSubmit_Click(object sender, EventArgs e)
        {
            ((IWebOperation)SelectedChild).Submit();
        }

        private void SubForGB_Click(object sender, EventArgs e)
        {
            ((IWebOperation)SelectedChild).SubmitForGongbao();
        }

        /// <summary>
        /// The dialog gets checkData as its handler so it can refresh the upload-all button's
        /// visibility.
        /// </summary>
        private void btnSubmitAll_Click(object sender, EventArgs e)
        {
            var win = new SubmitWin_All();
            win.Handler = checkData;
            win.ShowDialog();
        }

        /// <summary>
        /// Shows btnSubmitAll only when the user's CacheData reports pending data. Invoke marshals
        /// the change to the UI thread, and the spacer is then recomputed because the button's
        /// visibility changes the width sum.
        /// </summary>
        public void checkData()
        {
            try
            {
                var data = new CacheData(MyApplication.UserInfo.manNo);
                if (data.CheckData())
                {
                    Invoke(new Action(() =>
                    {
                        btnSubmitAll.Visible = true;
                    }));
                }
                else
                {
                    Invoke(new Action(() =>
                    {
                        btnSubmitAll.Visible = false;
                    }));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "异常");
            }
            panelTopSizeChange();
        }

        /// <summary>
        /// Only one task window exists at a time; a new one is created when none exists or the old
        /// one was closed and disposed, otherwise the existing window is shown with show command 1.
        /// </summary>
        private TaskForm taskForm;
        private void btnTask_Click(object sender, EventArgs e)
        {
            if (taskForm == null || taskForm.IsDisposed)
            {
                taskForm = new TaskForm();
                taskForm.Show(this);
            }
            else
                WindowsApi.ShowWindow(taskForm.Handle, 1);
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            var helpWin = new HelpWin();
            helpWin.ShowDialog();
        }

        private void btnMng_Click(object sender, EventArgs e)
        {
            // Without a current company the button does nothing.
            if (MyApplication.CurInsCompInfo == null)
                return;
            var account = new AccountMng("update");
            account.Show();
        }

        /// <summary>
        /// After confirmation, runs rundll32 hidden to clear the browser cache.
        /// </summary>
        private void btnClearHistory_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show("确定清除缓存?", "提示", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                WindowsApi.ShellExecute(IntPtr.Zero, "open", "rundll32.exe", " InetCpl.cpl,ClearMyTracksByProcess 255", "", WindowsApi.ShowCommands.SW_HIDE);
            }
        }

        /// <summary>
        /// Deletes the default settings stored for the current user's manNo, but only after OK.
        /// </summary>
        private void btnRestoreConfig_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show("这将会清除所有默认设置(包括所有保险公司的默认渠道,网址,密码)" +
                Environment.NewLine + Environment.NewLine + "如果只是想清除部分默认设置,请到欢迎界面选择需要修改的保险公司图标,点击鼠标右键进行相关操作" +
                Environment.NewLine + Environment.NewLine + "确定清除?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result == DialogResult.OK)
            {
                var config = new DefaultConfig(MyApplication.UserInfo.manNo);
                config.Delete();
            }
        }

        /// <summary>
        /// Opens the Internet Options control panel through rundll32.
        /// </summary>
        private void btnInternetOption_Click(object sender, EventArgs e)
        {
            var prc = new Process();
            prc.StartInfo = new ProcessStartInfo("rundll32.exe", "shell32.dll,Control_RunDLL   inetcpl.cpl");
            prc.Start();
        }

        /// <summary>
        /// Set once exit is confirmed so later FormClosing calls skip the prompt.
        /// </summary>
        bool isExit;
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A cleared CanClose blocks every close, including the confirmation path below.
            if (!CanClose)
            {
                e.Cancel = true;
                return;
            }

            // Only the app-mode window asks for confirmation; other windows close without
            // prompting.
            if (!isExit && insAppForm != null)
            {
                var res = MessageBox.Show("确定退出 出单工作台?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (res == DialogResult.OK)
                {
                    isExit = true;

                    IntPtr insAppHandle = default(IntPtr);
                    // If the service call fails, the handle stays zero and no message is sent, but
                    // Proxifier is still closed.
                    try
                    {
                        insAppHandle = WcfServer.GetSevice().GetClientHandle();
                    }
                    catch (Exception)
                    { 
                        isExit = true;
                    }
                    
                    if (proxifierConfig != null)
                        proxifierConfig.CloseProxifier();
                    // Notifies the client window with WM_COPYDATA code 2; this form's own
                    // DefWndProc does nothing with that code.
                    if (insAppHandle != IntPtr.Zero)
                    {
                        var data = new WindowsApi.COPYDATASTRUCT();
                        data.dwData = new IntPtr(2);
                        data.lpData = null;
                        data.cData = 0;
                        WindowsApi.SendMessage(insAppHandle, 0x4A, 0, ref data);
                    }
                }
                else
                {
                    // Cancel keeps the window open and leaves isExit false so the prompt appears
                    // again next time.
                    e.Cancel = true;
                }
            }


        }

        private void MainForm_OnCloseBoxClick()
        {
            CanClose = true;
        }

        private void panelTop_VisibleChanged(object sender, EventArgs e)
        {
            panelTopSizeChange();
        }

        /// <summary>
        /// True when at least one process with that name is running.
        /// </summary>
        private bool existProcess(string processName)
        {
            Process[] process = Process.GetProcessesByName(processName);
            if (process.Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checked was set from the running Proxifier process when the menu opened, and
        /// CheckOnClick is off, so checked means close and unchecked means start.
        /// </summary>
        private void btnProxy_Click(object sender, EventArgs e)
        {
            startOrCloseVpn(btnProxy.Checked);
        }

        /// <summary>
        /// The app-mode window starts or stops Proxifier itself; any other window forwards the
        /// request to the registered browser window.
        /// </summary>
        private void startOrCloseVpn(bool isStarted)
        {
            if (insAppForm != null)
            {
                if (!isStarted)
                {
                    proxifierConfig.StartProxifier();
                }
                else
                {
                    proxifierConfig.CloseProxifier();
                }
            }
            else
            {
                IntPtr insAppHandle = default(IntPtr);
                try
                {
                    // A failed lookup ends the request silently.
                    insAppHandle = WcfServer.GetSevice().GetInsuranceBrowserHandle();
                }
                catch (Exception)
                {
                    return;
                }

                if (insAppHandle != IntPtr.Zero)
                {
                    var data = new WindowsApi.COPYDATASTRUCT();
                    // Code 3 carries "start" or "close"; cData counts the string's bytes in the
                    // default code page plus one for the terminator, so "close" gives 6.
                    data.dwData = new IntPtr(3);
                    data.lpData = "" + (isStarted ? "close" : "start");
                    data.cData = Encoding.Default.GetBytes(data.lpData).Length + 1;
                    WindowsApi.SendMessage(insAppHandle, 0x4A, 0, ref data);
                }
            }
        }

        private void btnMenu_DropDownOpening(object sender, EventArgs e)
        {
            // Refreshes the proxy check mark each time the menu opens, so it reflects whether
            // Proxifier is running.
            btnProxy.Checked = existProcess("Proxifier");
        }

        /// <summary>
        /// Handles WM_COPYDATA (0x4A) requests from the other window and 0x210 notifications, and
        /// always passes the message on to the base handler afterwards.
        /// </summary>
        protected override void DefWndProc(ref Message m)
        {
            int msgType = m.Msg;
            switch (msgType)
            {
                case 0x4A:
                    var data = new WindowsApi.COPYDATASTRUCT();
                    // GetLParam copies the structure that lParam points to.
                    data = (WindowsApi.COPYDATASTRUCT)m.GetLParam(data.GetType());
                    if (data.dwData == new IntPtr(0))
                    {
                        // Code 0 and code 1 act on the first IInsAppOperation child only; code 1
                        // passes lpData along as its argument.
                        foreach(Form child in MdiChildren)
                        {
                            var insApp = child as IInsAppOperation;
                            if (insApp != null)
                            {
                                insApp.GotoInsCenter();
                                break;
                            }
                        }
                    }
                    else if(data.dwData == new IntPtr(1))
                    {
                        foreach (Form child in MdiChildren)
                        {
                            var insApp = child as IInsAppOperation;
                            if (insApp != null)
                            {
                                insApp.GotoTastCenter(data.lpData);
                                break;
                            }
                        }
                    }
                    else if (data.dwData == new IntPtr(3))
                    {
                        // Only the exact string "start" starts Proxifier; any other payload closes
                        // it. Codes other than 0, 1 and 3 are ignored.
                        if (data.lpData == "start")
                        {
                            proxifierConfig.StartProxifier();
                        }
                        else
                        {
                            proxifierConfig.CloseProxifier();
                        }
                    }
                    break;
                case 0x210:
                    // 0x210 is WM_PARENTNOTIFY; while an app child is selected, the open context
                    // menu is closed when one arrives.
                    if (SelectedChild is IInsAppOperation &&  contextMenuStrip.Visible)
                    {
                        contextMenuStrip.Close();
                    }
                    break;
            }
            
            base.DefWndProc(ref m);
        }

        private void MainForm_OnDropDownClick(object obj)
        {
            var ctrl = (Control)obj;

            // Drops the menu below the clicked caption control, 30 pixels to the left and 1 pixel
            // under its bottom edge.
            contextMenuStrip.Show(ctrl, -30, ctrl.Height + 1);
        }

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Same check-mark refresh as the toolbar menu, for the caption drop-down.
            menubtnProxy.Checked = existProcess("Proxifier");
        }

        public void SetDropDownVisible(bool visible)
        {
            DropDwon = visible;
        }

        /// <summary>
        /// Same cache clearing as the toolbar menu item.
        /// </summary>
        private void menubtnClearHistory_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show("确定清除缓存?", "提示", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                WindowsApi.ShellExecute(IntPtr.Zero, "open", "rundll32.exe", " InetCpl.cpl,ClearMyTracksByProcess 255", "", WindowsApi.ShowCommands.SW_HIDE);
            }
        }

        /// <summary>
        /// Same reset of default settings as the toolbar menu item.
        /// </summary>
        private void munubtnRestoreConfig_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show("这将会清除所有默认设置(包括所有保险公司的默认渠道,网址,密码)" +
                    Environment.NewLine + Environment.NewLine + "如果只是想清除部分默认设置,请到欢迎界面选择需要修改的保险公司图标,点击鼠标右键进行相关操作" +
                    Environment.NewLine + Environment.NewLine + "确定清除?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result == DialogResult.OK)
            {
                var config = new DefaultConfig(MyApplication.UserInfo.manNo);
                config.Delete();
            }
        }

        private void menubtnInternetOption_Click(object sender, EventArgs e)
        {
            var prc = new Process();
            prc.StartInfo = new ProcessStartInfo("rundll32.exe", "shell32.dll,Control_RunDLL   inetcpl.cpl");
            prc.Start();
        }

        private void menubtnProxy_Click(object sender, EventArgs e)
        {
            // Same checked-state rule as btnProxy_Click.
            startOrCloseVpn(menubtnProxy.Checked);
        }

        private void menubtnCheckUpdate_Click(object sender, EventArgs e)
        {
            // A WebProxy with no address sends the request directly instead of through the system
            // proxy. The call passes the current version and customer code, and its result is
            // handled in Wservice_getUpdateViCompleted.
            using (var wservice = new CompClientServiceImplService())
            {
                wservice.Proxy = new WebProxy();
                wservice.Url = MyApplication.CustomizeInfo.ServerUrl;
                wservice.getUpdateViAsync(MyApplication.CustomizeInfo.Version, MyApplication.CustomizeInfo.CompCode);
                wservice.getUpdateViCompleted += Wservice_getUpdateViCompleted;
            }
        }

        /// <summary>
        /// Runs when the async check completes; every dialog goes through Invoke so it is shown on
        /// the UI thread.
        /// </summary>
        private void Wservice_getUpdateViCompleted(object sender, getUpdateViCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Invoke(new Action(() =>
                {
                    MessageBox.Show("检查失败,请重试" + Environment.NewLine + Environment.NewLine + "异常详情: " + e.Error.Message, "提示");
                }));
                return;
            }

            // Non-empty data is JSON that must contain vi, url, vname and content; a missing key
            // makes the indexer return null and ToString throws.
            var str = e.Result.data;
            if (!string.IsNullOrEmpty(str))
            {
                var dataObject = JObject.Parse(str);
                var newversion = dataObject["vi"].ToString();
                var url = dataObject["url"].ToString();
                var vname = dataObject["vname"].ToString();
                var content = dataObject["content"].ToString();

                Invoke(new Action(() =>
                {
                    var win = new UpdateNotice(url, content, newversion, vname);
                    // Offered as an optional update the user may skip.
                    win.IsForce = false;
                    win.ShowDialog();
                }));
            }
            else
            {
                Invoke(new Action(() =>
                {
                    MessageBox.Show(this, "当前已是最新版本!", "提示");
                }));
            }
        }

        private void menubtnAbout_Click(object sender, EventArgs e)
        {
            var about = new About(MyApplication.CustomizeInfo.Version);
            about.ShowDialog();
        }

        /// <summary>
        /// Side panel for PolicyBox controls; InitPolicyRecord and AddRecord add to it, so it must
        /// exist before either runs.
        /// </summary>
        Panel panel;

        private void textToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each click docks a new panel on the right and replaces the field's reference.
            panel = new Panel();
            panel.Dock = System.Windows.Forms.DockStyle.Right;
            this.Controls.Add(panel);
        }

        /// <summary>
        /// Record file helper for the current client code and user name, created by whichever of
        /// InitPolicyRecord or AddRecord runs first.
        /// </summary>
        PolicyRecordUtil policyRecordUtil;
        /// <summary>
        /// Mirrors the boxes in the panel and is the list handed to Save.
        /// </summary>
        List<PolicyRecord> PolicyRecordList;
        /// <summary>
        /// Loads saved records for this client code and user name. Failed records are always shown.
        /// Successful ones are shown only when they are from today.
        /// </summary>
        public void InitPolicyRecord()
        {
            var clientCode = MyApplication.CurInsCompInfo.ClientCode;
            // The user name is null when the company has no account info.
            var userName = MyApplication.CurInsCompInfo.AccountInfo == null ? null : MyApplication.CurInsCompInfo.AccountInfo.UserName;
            policyRecordUtil = new PolicyRecordUtil(clientCode, userName);
            var tmpList = policyRecordUtil.ReadFile();
            // An empty or missing file leaves PolicyRecordList null; AddRecord creates it later.
            if (tmpList == null || tmpList.Count == 0)
                return;
            PolicyRecordList = new List<PolicyRecord>();
            foreach (var policy in tmpList)
            {
                if (policy.Successful)
                {
                    // The stored text is parsed with the current culture; AddRecord writes it as
                    // "yyyy-MM-dd HH:mm:ss". A successful record from yesterday is skipped, a
                    // failed one from last week is kept.
                    var stamp = Convert.ToDateTime(policy.DateTime);
                    if (stamp.Date != DateTime.Now.Date)
                        continue;
                }

                PolicyRecordList.Add(policy);
                // Each box is named by record ID so AddRecord can find it with ContainsKey.
                var box = new PolicyBox() { Name=policy.ID , PolicyRecord=policy };
                panel.Controls.Add(box);
            }
        }

        public void AddRecord(string applyPolicyNo, string policyNo, string printNo, string insuranceType ,bool successful)
        {
            var dateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The ID is policyNo, or applyPolicyNo when policyNo is empty, followed by
            // insuranceType: applyPolicyNo "A100", empty policyNo and type "T" give "A100T". The
            // same policy gets a new ID once a policy number appears.
            var id = (string.IsNullOrEmpty(policyNo) ? applyPolicyNo : policyNo) + insuranceType;

            if (policyRecordUtil == null)
            {
                var clientCode = MyApplication.CurInsCompInfo.ClientCode;
                var userName = MyApplication.CurInsCompInfo.AccountInfo == null ? null : MyApplication.CurInsCompInfo.AccountInfo.UserName;
                policyRecordUtil = new PolicyRecordUtil(clientCode, userName);
            }

            // An existing successful record never changes. A failed one is updated and saved only
            // when the print number differs or the new result is success; otherwise nothing is
            // written.
            if (panel.Controls.ContainsKey(id))
            {
                var box = panel.Controls[id] as PolicyBox;
                var record = box.PolicyRecord;
                if (record.Successful)
                    return;
                if (record.PrintNo != printNo || successful)
                {
                    record.PrintNo = printNo;
                    record.Successful = successful;
                    // The box and the list entry are updated the same way so the saved list
                    // matches the panel.
                    foreach (var r in PolicyRecordList)
                    {
                        if(r.ID == id)
                        {
                            r.PrintNo = printNo;
                            r.Successful = successful;
                            break;
                        }
                    }
                    policyRecordUtil.Save(PolicyRecordList);
                }
            }
            else
            {
                var record = new PolicyRecord()
                {
                    ID = id,
                    ApplyPolicyNo = applyPolicyNo,
                    PolicyNo = policyNo,
                    InsuranceType = insuranceType,
                    PrintNo = printNo,
                    Successful = successful,
                    DateTime = dateTime
                };

                // The list is still null when InitPolicyRecord found no records.
                if (PolicyRecordList == null)
                    PolicyRecordList = new List<PolicyRecord>();

                PolicyRecordList.Add(record);

                var box = new PolicyBox() { Name=id , PolicyRecord=record };
                panel.Controls.Add(box);
                // The whole list is saved after each new record.
                policyRecordUtil.Save(PolicyRecordList);
            }
        }
    }
}
