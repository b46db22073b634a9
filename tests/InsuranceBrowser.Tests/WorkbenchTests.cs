/*
 * Runs the whole workbench the way the program opens it: `MainForm` hosting `InsuranceAppForm`,
 * whose Chromium portal shows the links of the servers started by the shared `Stands` fixture.
 * Each test gets a fresh `Workbench`, whose constructor clears the test user's default config and
 * cache, the current company and the proxy, then shows the form and pumps messages until the
 * portal has rendered. Portal links appear as `LinkLabel`s whose `Tag` holds the href, so a test
 * clicks one and pumps until a condition holds while `Ui.Answer` replies to any dialogs. Results
 * are read from private fields, `DefaultConfig`, `CacheData`, the command lines of child processes
 * in /proc, and the servers' stdout through `Stands.Mark` and `Printed`. `Dispose` closes the form
 * and kills the proxy processes so the next test starts without them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CefSharp.WinForms;
using InsuranceBrowser.InsuranceBrowser.CefHanderForInsuranceAppForm;
using InsuranceBrowserLib;
using InsuranceHelper;
using InsuranceHelper.Database;
using InsuranceHelper.WebReference;
using Xunit;

namespace InsuranceBrowser.Tests
{
    /// <summary>
    /// The workbench as the program opens it, with the stand-ins started from stubs/ (their data
    /// is stubs/data.json: user 张三, customer code POF).
    /// </summary>
    public abstract class Workbench : IDisposable
    {
        /// <summary>
        /// Shared across the collection, so printed lines accumulate; tests read them from a mark
        /// they take first.
        /// </summary>
        protected readonly Stands stands;
        protected readonly MainForm mainForm;
        protected readonly InsuranceAppForm appForm;

        protected Workbench(Stands stands)
        {
            this.stands = stands;
            // The key matches the user in `stubs/data.json`, so stale defaults or cached pages
            // from an earlier test are removed.
            new DefaultConfig("zhangsan").Delete();
            var cache = new CacheData("zhangsan");
            // `ToList` copies the items first, so `Remove` does not change the collection being
            // enumerated.
            cache.Items.ToList().ForEach(cache.Remove);
            MyApplication.CurInsCompInfo = null;
            // Clearing the proxy keeps a proxy set by an earlier test from changing this test's
            // requests.
            ProxySetting.SetProxy("");

            ManInfo manInfo = null;
            InsCompInfo insCompInfo = null;
            Customize customize = null;
            compAndChannelResponse[] compAndChannelResponse = null;
            appForm = new InsuranceAppForm();
            mainForm = new MainForm(appForm, ref manInfo, ref insCompInfo, ref customize, ref compAndChannelResponse);
            mainForm.Show();
            // The browser field is null until the form creates it; once the catch-centre link
            // exists, the portal page has loaded and been bound.
            Ui.PumpUntil(() => portal != null && link(portal, "javascript:ClientObject.StartCatchPolicy()") != null);
        }

        public void Dispose()
        {
            mainForm.Dispose();
            // Killed so that a test waiting for the proxy to start sees one started by its own
            // form.
            foreach (var process in Process.GetProcessesByName("Proxifier"))
            {
                process.Kill();
            }
        }

        protected ChromiumWebBrowser portal
        {
            // Read on each access because the field is only filled in after the form has started.
            get { return Ui.Field<ChromiumWebBrowser>(appForm, "webBrowser"); }
        }

        protected static IEnumerable<Control> all(Control control)
        {
            // Depth first: each control comes before its own descendants.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(all(c)));
        }

        protected static LinkLabel link(Control browser, string href)
        {
            // Matches on the exact href stored in `Tag`; gives null when the link is not rendered
            // yet.
            return all(browser).OfType<LinkLabel>().FirstOrDefault(l => (string)l.Tag == href);
        }

        /// <summary>
        /// A click on a portal link; its call reaches the form through the browser's thread.
        /// </summary>
        protected List<string> clickPortal(string href, Func<bool> done, Func<Form, DialogResult> respond = null)
        {
            // The click and the wait both run inside `Answer`, so dialogs opened while pumping are
            // replied to, OK unless a responder is given.
            return Ui.Answer(respond ?? (f => DialogResult.OK), () =>
            {
                Ui.ClickLink(link(portal, href));
                Ui.Pump(done);
            });
        }

        protected static string commandLine(Process process)
        {
            // Arguments in /proc/<id>/cmdline are NUL-separated; replacing each NUL gives one line
            // with a trailing space, e.g. "mono a.exe ".
            return File.ReadAllText("/proc/" + process.Id + "/cmdline").Replace('\0', ' ');
        }

    }

    [Collection("stands")]
    public class WorkbenchTests : Workbench
    {
        public WorkbenchTests(Stands stands)
            : base(stands)
        {
        }

        [Fact]
        public void StartShowsTheUserRegistersTheWindowListsTheCompaniesAndStartsTheProxy()
        {
            // The label shows the user name and the customer code separated by " _ ".
            Assert.Equal("张三 _ POF", Ui.Field<ToolStripLabel>(mainForm, "lbUser").Text);
            Assert.Equal("v2.0.1", Ui.Field<ToolStripLabel>(mainForm, "lbVersion").Text);
            // The WCF service hands back the main form's handle, showing the form registered
            // itself at start.
            Assert.Equal(mainForm.Handle, WcfServer.GetSevice().GetInsuranceBrowserHandle());
            Assert.Same(appForm, mainForm.SelectedChild);
            Assert.NotNull(link(portal, "javascript:ClientObject.StartWeb(1)"));
            Assert.NotNull(link(portal, "javascript:ClientObject.RightMenu('7')"));

            Ui.Pump(() => Process.GetProcessesByName("Proxifier").Any());
            // The proxy is started with the profile named after the customer code.
            Assert.Contains("POF.ppx", commandLine(Process.GetProcessesByName("Proxifier").Single()));
        }

        /// <summary>
        /// Chooses in the workbench's dialogs: the index in a UrlSelect (and its save box), and
        /// Yes or No for the VPN question.
        /// </summary>
        private static Func<Form, DialogResult> choose(int index, bool save, DialogResult vpn)
        {
            // For a form that is not a `UrlSelect`, a `MessageBoxForm` gets the VPN answer and any
            // other form gets OK.
            return form =>
            {
                var select = form as UrlSelect;
                if (select == null)
                {
                    return form.GetType().Name == "MessageBoxForm" ? vpn : DialogResult.OK;
                }
                // The same index and save choice apply to every `UrlSelect` the click opens.
                select.comboBox.SelectedIndex = index;
                Ui.Field<CheckBox>(select, "cbSave").Checked = save;
                return DialogResult.OK;
            };
        }

        [Fact]
        public void NewTabAsksChannelAndUrlRemembersTheSavedOneAndAppliesTheProxy()
        {
            appForm.defaultConfig.SetDefaultOption("1", "newTab");
            var seen = clickPortal("javascript:ClientObject.StartWeb(1)", () => mainForm.SelectedChild is ChromiumForm, choose(1, true, DialogResult.Yes));
            // Only the caption before ':' is compared: a channel choice, then a url choice, then
            // the prompt.
            Assert.Equal(new[] { "请选择渠道", "请选择网址", "提示" }, seen.Select(t => t.Split(':')[0]));
            Assert.True(Ui.Field<Panel>(mainForm, "panelTop").Visible);
            Assert.Equal("人保 - 代理渠道", Ui.Field<ToolStripLabel>(mainForm, "lbCompAndChannel").Text);
            Assert.Equal("103", MyApplication.CurInsCompInfo.UrlId);
            // Answering Yes leaves requests for outside hosts going through the local proxy on
            // port 3128.
            Assert.Equal(new Uri("http://localhost:3128/"), WebRequest.DefaultWebProxy.GetProxy(new Uri("http://insurer.example/")));
            // With the save box checked, channel 12 is stored for company 1 and url 103 for
            // channel 12.
            Assert.Equal("12", new DefaultConfig("zhangsan").GetDefaultChannelId("1"));
            Assert.Equal("103", new DefaultConfig("zhangsan").GetDefaultUrlId("12"));

            // The saved channel and url are not asked again; without the VPN the proxy is off.
            var first = mainForm.SelectedChild;
            // Answering No at the prompt leaves the company's `Proxy` empty, and the second open
            // still leaves a single `ChromiumForm`.
            seen = clickPortal("javascript:ClientObject.StartWeb(1)", () => mainForm.SelectedChild != first, choose(0, false, DialogResult.No));
            Assert.Equal(new[] { "提示" }, seen.Select(t => t.Split(':')[0]));
            Assert.Single(mainForm.MdiChildren.OfType<ChromiumForm>());
            Assert.Equal("", MyApplication.CurInsCompInfo.Proxy);
        }

        /// <summary>
        /// The processes (other than this one) whose command line holds the text.
        /// </summary>
        private static List<Process> started(string text)
        {
            // `File.Exists` skips processes that end between listing and reading, and this process
            // is left out.
            return Process.GetProcesses().Where(p => p.Id != Process.GetCurrentProcess().Id && File.Exists("/proc/" + p.Id + "/cmdline") && commandLine(p).Contains(text)).ToList();
        }

        [Fact]
        public void NewWindowStartsTheProgramOrTheLauncherForIeCompanies()
        {
            // 阳光 opens in IE tabs: CppLauncher.exe, which asks the companion client for its state.
            var mark = stands.Mark;
            clickPortal("javascript:ClientObject.StartWeb(6)", () => started("CppLauncher.exe").Any());
            // The launcher asks the companion client for its state, which shows up as a GetInfo
            // line.
            Ui.Pump(() => stands.Printed(mark).Any(l => l.Contains("GetInfo")));
            var launcher = started("CppLauncher.exe").Single();
            // `Uri.EscapeDataString` writes uppercase hex, so both sides are lowercased to match
            // either case.
            Assert.Contains(Uri.EscapeDataString("阳光").ToLower(), commandLine(launcher).ToLower());
            launcher.Kill();

            // 华海 opens in Chromium: this program again, with the company as its argument.
            var company = System.Web.HttpUtility.UrlEncode("\"华海\"");
            var arguments = new List<string>();
            clickPortal("javascript:ClientObject.StartWeb(3)", () =>
            {
                // Command lines are captured inside the wait, while the started process still
                // exists.
                arguments.AddRange(started(company).Select(commandLine));
                return arguments.Any();
            });
            // "%7b" is the URL-encoded "{" opening the JSON info, passed right after the
            // executable path, as MainForm's string constructor expects.
            Assert.Contains(" " + Application.ExecutablePath + " %7b", arguments.First());
        }

        [Fact]
        public void IeBrowserHandsTheCompanyToTheCompanionClient()
        {
            appForm.defaultConfig.SetDefaultOption("5", "IEToolBar");
            var mark = stands.Mark;
            // The companion client prints SaveInfo with the company and account, and then StartIE
            // True.
            clickPortal("javascript:ClientObject.StartWeb(5)", () => stands.Printed(mark).Any(l => l.Contains("StartIE")));
            var printed = stands.Printed(mark);
            Assert.Contains(printed, l => l.Contains("SaveInfo") && l.Contains("平安") && l.Contains("pa001"));
            Assert.Contains(printed, l => l.Contains("StartIE True"));
        }

        [Fact]
        public void CompanyWithoutUrlSaysSo()
        {
            var answered = Ui.Answered;
            // Done once at least one more window than before has been answered.
            var seen = clickPortal("javascript:ClientObject.StartWeb(7)", () => Ui.Answered > answered);
            Assert.Contains(seen, t => t.Contains("未配置保险公司网址"));
            Assert.Same(appForm, mainForm.SelectedChild);
        }

        private T item<T>(string name)
        {
            return Ui.Field<T>(appForm, name);
        }

        /// <summary>
        /// A right click on a company's icon: the portal's RightMenu link.
        /// </summary>
        private void rightMenu(int compId)
        {
            // Done when the app form's context menu is visible.
            clickPortal("javascript:ClientObject.RightMenu('" + compId + "')", () => appForm.ContextMenu.Visible);
        }

        [Fact]
        public void RightMenuOpensWithTheOtherWays()
        {
            rightMenu(6);
            Ui.Answer(DialogResult.OK, () =>
            {
                // The new-window item starts the launcher for company 6, which is then killed.
                item<ToolStripMenuItem>("menuNewWindow").PerformClick();
                Ui.Pump(() => started("CppLauncher.exe").Any());
            });
            started("CppLauncher.exe").ForEach(p => p.Kill());

            var mark = stands.Mark;
            rightMenu(4);
            // The IE toolbar item sends the company to the companion client, as the portal click
            // does.
            item<ToolStripMenuItem>("menuStartIEToolBar").PerformClick();
            Ui.Pump(() => stands.Printed(mark).Any(l => l.Contains("StartIE True")));
            Assert.Contains(stands.Printed(mark), l => l.Contains("SaveInfo") && l.Contains("太平"));

            // 更多: the browser chosen in the dialog gets the company's address.
            var opened = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var browser = opened + ".sh";
            // The script writes its first argument to `opened`, recording the address the browser
            // was given.
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" > " + opened + "\n");
            Process.Start("chmod", "+x " + browser).WaitForExit();
            rightMenu(3);
            Ui.Answer(form =>
            {
                Ui.Field<TextBox>(form, "tbPath").Text = browser;
                return DialogResult.OK;
            }, () =>
            {
                item<ToolStripMenuItem>("memuMore").PerformClick();
                // `echo` with a redirect creates the file before writing, so the content is
                // awaited separately below.
                Ui.Pump(() => File.Exists(opened));
            });
            Ui.Pump(() => File.ReadAllText(opened).Length > 0);
            // Company 3's login page on the insurer server's port 8091.
            Assert.Equal("http://localhost:8091/hhcar/login.jsp", File.ReadAllText(opened).Trim());
        }

        [Fact]
        public void RightMenuDefaultsAreSetShownCheckedAndCleared()
        {
            // A click on an item closes the menu (Mono closes it before the item is checked, so
            // what was chosen is written when the menu closes the next time).
            var open = item<ToolStripMenuItem>("menuDefaultOpen");
            rightMenu(3);
            open.ShowDropDown();
            item<ToolStripMenuItem>("menuOption1").PerformClick();
            rightMenu(3);
            open.ShowDropDown();
            // The second item, `menuOption1`, is now the only one checked.
            Assert.Equal(new[] { false, true, false, false, false }, open.DropDownItems.Cast<ToolStripMenuItem>().Select(i => i.Checked));
            appForm.ContextMenu.Close();
            // Closing the menu writes the option, stored as "newWindow" for company 3.
            Assert.Equal("newWindow", new DefaultConfig("zhangsan").GetDefaultOptionName("3"));

            // 人保: 代理渠道, its VPN url and that url's account.
            var channels = item<ToolStripMenuItem>("menuDefaultChannel");
            // Each call reopens the menu for company 1 and walks the drop-down indices again,
            // since a click closes the menu.
            Func<int[], ToolStripMenuItem> at = path =>
            {
                rightMenu(1);
                var menu = channels;
                foreach (var index in path)
                {
                    menu.ShowDropDown();
                    menu = (ToolStripMenuItem)menu.DropDownItems[index];
                }
                return menu;
            };
            // Mono does not check an item that has a submenu when it is clicked: that is done here
            // as a click does it on Windows.
            at(new[] { 2 }).Checked = true;
            at(new[] { 2, 2 }).Checked = true;
            // The account under that url; clicking it checks the whole path above it.
            at(new[] { 2, 2, 1 }).PerformClick();
            Assert.True(at(new[] { 2 }).Checked);
            Assert.True(at(new[] { 2, 2 }).Checked);
            Assert.True(at(new[] { 2, 2, 1 }).Checked);
            // Among the channels only the one at index 2 is checked.
            Assert.Equal(new[] { "代理渠道" }, channels.DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.Checked).Select(i => i.Text));
            appForm.ContextMenu.Close();
            var config = new DefaultConfig("zhangsan");
            // Channel 12, url 103 and account 1004 are stored along the chosen path.
            Assert.Equal("12", config.GetDefaultChannelId("1"));
            Assert.Equal("103", config.GetDefaultUrlId("12"));
            Assert.Equal("1004", config.GetDefaultAccountId("103"));

            // 清除默认密码, 清除默认网址, 清除默认渠道.
            at(new[] { 2, 2, 2 }).PerformClick();
            at(new[] { 2, 3 }).PerformClick();
            at(new[] { 3 }).PerformClick();
            // The menu is opened and closed once more so that the clearings are written.
            rightMenu(1);
            appForm.ContextMenu.Close();
            config = new DefaultConfig("zhangsan");
            Assert.Null(config.GetDefaultChannelId("1"));
            Assert.Null(config.GetDefaultUrlId("12"));
            Assert.Null(config.GetDefaultAccountId("103"));
        }

        /// <summary>
        /// 太平 in a new Chromium tab, on its home page (a login form).
        /// </summary>
        private ChromiumWebBrowser openInsurerTab()
        {
            appForm.defaultConfig.SetDefaultOption("4", "newTab");
            clickPortal("javascript:ClientObject.StartWeb(4)", () => mainForm.SelectedChild is ChromiumForm);
            var browser = Ui.Field<ChromiumWebBrowser>(mainForm.SelectedChild, "webBrowser");
            // Waits until the page has rendered the list link and `LoginPage.CanInput` has turned
            // false.
            Ui.Pump(() => link(browser, "/tpcar/list.html") != null && !LoginPage.CanInput);
            return browser;
        }

        private void toolbar(string handler, Func<bool> done)
        {
            // The private handler is invoked directly, then messages are pumped until the
            // condition holds.
            Ui.Click(mainForm, handler);
            Ui.Pump(done);
        }

        [Fact]
        public void BrowserToolbarGoesBackForwardReloadsAndHome()
        {
            var mark = stands.Mark;
            var browser = openInsurerTab();
            // The login page takes the url's account, and the companion client is told.
            Assert.Equal("tp001", MyApplication.CurInsCompInfo.AccountInfo.UserName);
            Ui.Pump(() => stands.Printed(mark).Any(l => l.Contains("SaveInfo") && l.Contains("tp001")));
            var back = Ui.Field<ToolStripButton>(mainForm, "btnBack");
            // A freshly opened tab has no history to go back to.
            Assert.False(back.Enabled);

            // A popup opens in a tab of its own.
            var tab = mainForm.SelectedChild;
            Ui.ClickLink(link(browser, "/tpcar/help.html"));
            Ui.Pump(() => mainForm.SelectedChild != tab);
            Assert.True(((ChromiumForm)mainForm.SelectedChild).IsChromePopup);
            // `AddTableForm` is given the first tab again; the toolbar steps that follow are
            // checked against its browser.
            mainForm.AddTableForm(tab);

            Ui.ClickLink(link(browser, "/tpcar/list.html"));
            Ui.Pump(() => back.Enabled);
            toolbar("btnBack_Click", () => browser.Address.EndsWith("index.html") && !back.Enabled);
            toolbar("btnForward_Click", () => browser.Address.EndsWith("list.html") && back.Enabled);
            // The insurer server prints a line for each request, so a reload raises the count of
            // list.html lines.
            Func<int> listLoads = () => stands.Printed(mark).Count(l => l.Contains("list.html"));
            var loads = listLoads();
            toolbar("btnRefresh_Click", () => listLoads() > loads);

            // Home sends the tab home and closes the popup.
            toolbar("btnGoHmoe_Click", () => browser.Address.EndsWith("index.html") && mainForm.MdiChildren.OfType<ChromiumForm>().Count() == 1);
            Assert.Same(tab, mainForm.MdiChildren.OfType<ChromiumForm>().Single());
        }

        [Fact]
        public void UploadsReachThePlatformAndAFailedOneIsCachedForTheBatch()
        {
            openInsurerTab();
            var answered = Ui.Answered;
            // Each upload opens two windows, so each wait ends two answers after the previous one.
            var seen = Ui.Answer(DialogResult.OK, () => toolbar("btnSubmit_Click", () => Ui.Answered > answered + 1));
            Assert.Contains(seen, t => t.StartsWith("上传成功: 上传成功, 保单已保存"));
            seen = Ui.Answer(DialogResult.OK, () => toolbar("SubForGB_Click", () => Ui.Answered > answered + 3));
            Assert.Contains(seen, t => t.StartsWith("上传成功: 上传成功, 保单已保存"));

            var serverUrl = MyApplication.CustomizeInfo.ServerUrl;
            // Nothing listens on port 9, so this upload fails and its page is cached.
            MyApplication.CustomizeInfo.ServerUrl = "http://localhost:9/ws";
            seen = Ui.Answer(DialogResult.OK, () => toolbar("btnSubmit_Click", () => Ui.Answered > answered + 5));
            Assert.Contains(seen, t => t.Contains("上传失败"));
            var batch = Ui.Field<ToolStripButton>(mainForm, "btnSubmitAll");
            Assert.True(batch.Available);

            MyApplication.CustomizeInfo.ServerUrl = serverUrl;
            Ui.Answer(form =>
            {
                // The batch window's upload button sends the cached pages; Cancel then closes the
                // window.
                Ui.Field<Button>(form, "btnUpload").PerformClick();
                return DialogResult.Cancel;
            }, () => Ui.Click(mainForm, "btnSubmitAll_Click"));
            Assert.False(batch.Available);
            // After the batch upload the cache is empty and the button is hidden.
            Assert.False(new CacheData("zhangsan").CheckData());
        }

        /// <summary>
        /// Clicks a toolbar or menu handler and waits until the windows it opens are answered.
        /// </summary>
        private List<string> clickAnswered(string handler, int windows, Func<Form, DialogResult> respond = null)
        {
            var answered = Ui.Answered;
            // Waits until at least `windows` more modal windows have been answered.
            return Ui.Answer(respond ?? (f => DialogResult.OK), () => toolbar(handler, () => Ui.Answered >= answered + windows));
        }

        [Fact]
        public void TaskCentreHelpAboutAndUpdateCheck()
        {
            Ui.Click(mainForm, "btnTask_Click");
            // The second click opens no second task window.
            Ui.Click(mainForm, "btnTask_Click");
            Assert.Single(Application.OpenForms.OfType<TaskForm>());

            var help = "";
            clickAnswered("btnHelp_Click", 1, form =>
            {
                // The help text is read inside the responder, on the help window's own thread.
                help = form.Controls.OfType<TextBox>().Single().Text;
                return DialogResult.OK;
            });
            Assert.StartsWith("出单工作台 使用帮助", help);
            Assert.Contains("关于: ", clickAnswered("menubtnAbout_Click", 1)[0]);

            Assert.StartsWith("发现新版本", clickAnswered("menubtnCheckUpdate_Click", 1)[0]);
            // With the version at 2.0.2 the same check reports that no update is needed.
            MyApplication.CustomizeInfo.Version = "2.0.2";
            Assert.Equal("提示: 当前已是最新版本!", clickAnswered("menubtnCheckUpdate_Click", 1)[0]);
            // An unreachable server makes the check report a failure.
            MyApplication.CustomizeInfo.ServerUrl = "http://localhost:9/ws";
            Assert.StartsWith("提示: 检查失败,请重试", clickAnswered("menubtnCheckUpdate_Click", 1)[0]);
        }

        [Fact]
        public void AccountManagementChoosesTheDefaultAccountOfTheUrl()
        {
            appForm.defaultConfig.SetDefaultOption("1", "newTab");
            // Index 0 with no saving picks the first channel and url, without the proxy.
            clickPortal("javascript:ClientObject.StartWeb(1)", () => mainForm.SelectedChild is ChromiumForm, choose(0, false, DialogResult.No));
            Ui.Click(mainForm, "btnMng_Click");
            var accounts = Application.OpenForms.OfType<AccountMng>().Single();
            var list = accounts.Controls.OfType<ListBox>().Single();
            Assert.Equal(new[] { "人保主账号 (rb001)", "人保备用账号 (rb002)" }, list.Items.Cast<object>().Select(i => i.ToString()));
            // Choosing the second account and pressing the form's one button stores 1002 as the
            // default for url 101.
            list.SelectedIndex = 1;
            Ui.Answer(DialogResult.OK, () => accounts.Controls.OfType<Button>().Single().PerformClick());
            accounts.Close();
            Assert.Equal("1002", new DefaultConfig("zhangsan").GetDefaultAccountId("101"));

            Ui.Click(mainForm, "btnMng_Click");
            // Reopened, the list starts on the saved account.
            Assert.Equal(1, Application.OpenForms.OfType<AccountMng>().Single().Controls.OfType<ListBox>().Single().SelectedIndex);
            Application.OpenForms.OfType<AccountMng>().Single().Close();
        }

        private bool proxifierRuns
        {
            get { return Process.GetProcessesByName("Proxifier").Any(); }
        }

        /// <summary>
        /// The settings menu of the caption's drop-down button, and a click on one of its items.
        /// </summary>
        private ToolStripMenuItem menu(string name)
        {
            var strip = Ui.Field<ContextMenuStrip>(mainForm, "contextMenuStrip");
            // The strip is shown before each use so its items can be clicked as the user would.
            strip.Show(mainForm, 0, 0);
            return Ui.Field<ToolStripMenuItem>(mainForm, name);
        }

        [Fact]
        public void ProxyMenuFollowsProxifierRestoreClearsDefaultsAndExitAsksFirst()
        {
            Ui.Pump(() => proxifierRuns);
            // The item's check mark follows whether the proxy process is running.
            Assert.True(menu("menubtnProxy").Checked);
            menu("menubtnProxy").PerformClick();
            Ui.Pump(() => !proxifierRuns);
            Assert.False(menu("menubtnProxy").Checked);
            menu("menubtnProxy").PerformClick();
            Ui.Pump(() => proxifierRuns);

            appForm.defaultConfig.SetDefaultOption("1", "IE");
            // Saved first, so the restore has a stored default to remove.
            appForm.defaultConfig.Save();
            Assert.Single(Ui.Answer(DialogResult.OK, () => menu("munubtnRestoreConfig").PerformClick()));
            Assert.Null(new DefaultConfig("zhangsan").GetDefaultOptionName("1"));

            // Cancel keeps the form open; OK disposes it and stops the proxy.
            Assert.Equal("提示: 确定退出 出单工作台?", Ui.Answer(DialogResult.Cancel, mainForm.Close).Single());
            Assert.True(mainForm.Visible);
            Ui.Answer(DialogResult.OK, mainForm.Close);
            Assert.True(mainForm.IsDisposed);
            Ui.Pump(() => !proxifierRuns);
        }

        [Fact]
        public void InternetOptionsAndClearingTheCacheRunRundll32FromBothMenus()
        {
            // Each starts rundll32.exe (its stand-in here) without an exception.
            Ui.Field<ToolStripMenuItem>(mainForm, "btnInternetOption").PerformClick();
            menu("menubtnInternetOption").PerformClick();
            // Each clear-cache item asks once, and Yes lets it go ahead.
            Assert.Equal("提示: 确定清除缓存?", Ui.Answer(DialogResult.Yes, () => Ui.Field<ToolStripMenuItem>(mainForm, "btnClearHistory").PerformClick()).Single());
            Assert.Equal("提示: 确定清除缓存?", Ui.Answer(DialogResult.Yes, () => menu("menubtnClearHistory").PerformClick()).Single());
        }

        [Fact]
        public void CatchCentreOpensAndTheCertificateReaderGivesTheFrameNumber()
        {
            clickPortal("javascript:ClientObject.StartCatchPolicy()", () => mainForm.SelectedChild is CatchPolicyForm);
            // The caption gains the catch centre's name.
            Assert.Equal("保险应用服务平台 - [抓单中心]", mainForm.Text);
            // The portal is handed back to `AddTableForm` before the certificate reader is
            // checked.
            mainForm.AddTableForm(appForm);

            var scan = Path.GetTempFileName();
            // The reader takes the non-blank line of the file named by `VEHCERT_FILE`.
            File.WriteAllText(scan, "\nLSVAM4187C2184012\n");
            Environment.SetEnvironmentVariable("VEHCERT_FILE", scan);
            var bound = new JavaScriptBound(appForm);
            Assert.Equal("LSVAM4187C2184012", bound.GetVehCert());

            File.Delete(scan);
            var result = "";
            var seen = Ui.Answer(DialogResult.OK, () => result = bound.GetVehCert());
            // With the file gone the result is empty and one box names the interface to install.
            Assert.Equal("", result);
            Assert.Contains("请检查是否安装 [机动车合格证打印接口]", Assert.Single(seen));
        }

        /// <summary>
        /// WM_COPYDATA as another window sends it (Windows delivers it; the stand-in cannot).
        /// </summary>
        private void copyData(int code, string text)
        {
            // `cData` is the text length plus one for a terminating NUL, or 0 when there is no
            // text.
            var data = new WindowsApi.COPYDATASTRUCT() { dwData = new IntPtr(code), lpData = text, cData = text == null ? 0 : text.Length + 1 };
            var pointer = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, pointer, false);
            // 0x4A is WM_COPYDATA; it is passed to `DefWndProc` through reflection.
            var message = Message.Create(mainForm.Handle, 0x4A, IntPtr.Zero, pointer);
            typeof(MainForm).GetMethod("DefWndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(mainForm, new object[] { message });
            // The message is handled synchronously, so the memory is freed only after the call
            // returns.
            Marshal.FreeHGlobal(pointer);
        }

        [Fact]
        public void CopyDataMessagesReturnToThePlatformAndSwitchTheProxy()
        {
            clickPortal("javascript:ClientObject.StartCatchPolicy()", () => mainForm.SelectedChild is CatchPolicyForm);
            // Code 0 with no text returns from the catch centre to the portal.
            copyData(0, null);
            Assert.Same(appForm, mainForm.SelectedChild);

            mainForm.AddTableForm(mainForm.MdiChildren.OfType<CatchPolicyForm>().Single());
            // Code 1 with text also returns to the portal.
            copyData(1, "12_3");
            Assert.Same(appForm, mainForm.SelectedChild);

            Ui.Pump(() => proxifierRuns);
            // Code 3 stops the proxy with "close" and starts it again with "start".
            copyData(3, "close");
            Ui.Pump(() => !proxifierRuns);
            copyData(3, "start");
            Ui.Pump(() => proxifierRuns);
        }
    }
}
