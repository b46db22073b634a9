using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CefSharp.WinForms;
using InsuranceBrowserLib;
using InsuranceHelper;
using InsuranceHelper.Database;
using InsuranceHelper.WebReference;
using Xunit;

namespace InsuranceBrowser.Tests
{
    /// <summary>
    /// The workbench as the program opens it, with the companion client and the platform server
    /// started from stubs/ (their data is stubs/data.json: user 张三, customer code POF).
    /// </summary>
    [Collection("stands")]
    public class WorkbenchTests : IDisposable
    {
        private readonly Stands stands;
        private readonly MainForm mainForm;
        private readonly InsuranceAppForm appForm;

        public WorkbenchTests(Stands stands)
        {
            this.stands = stands;
            new DefaultConfig("zhangsan").Delete();
            var cache = new CacheData("zhangsan");
            cache.Items.ToList().ForEach(cache.Remove);
            MyApplication.CurInsCompInfo = null;
            ProxySetting.SetProxy("");

            ManInfo manInfo = null;
            InsCompInfo insCompInfo = null;
            Customize customize = null;
            compAndChannelResponse[] compAndChannelResponse = null;
            appForm = new InsuranceAppForm();
            mainForm = new MainForm(appForm, ref manInfo, ref insCompInfo, ref customize, ref compAndChannelResponse);
            mainForm.Show();
            Ui.PumpUntil(() => portal != null && link(portal, "javascript:ClientObject.StartCatchPolicy()") != null);
        }

        public void Dispose()
        {
            mainForm.Dispose();
            foreach (var process in Process.GetProcessesByName("Proxifier"))
            {
                process.Kill();
            }
        }

        private ChromiumWebBrowser portal
        {
            get { return Ui.Field<ChromiumWebBrowser>(appForm, "webBrowser"); }
        }

        private static IEnumerable<Control> all(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(all(c)));
        }

        private static LinkLabel link(Control browser, string href)
        {
            return all(browser).OfType<LinkLabel>().FirstOrDefault(l => (string)l.Tag == href);
        }

        /// <summary>
        /// A click on a portal link; its call reaches the form through the browser's thread.
        /// </summary>
        private List<string> clickPortal(string href, Func<bool> done, Func<Form, DialogResult> respond = null)
        {
            return Ui.Answer(respond ?? (f => DialogResult.OK), () =>
            {
                Ui.ClickLink(link(portal, href));
                Ui.Pump(done);
            });
        }

        private static string commandLine(Process process)
        {
            return File.ReadAllText("/proc/" + process.Id + "/cmdline").Replace('\0', ' ');
        }

        [Fact]
        public void StartShowsTheUserRegistersTheWindowListsTheCompaniesAndStartsTheProxy()
        {
            Assert.Equal("张三 _ POF", Ui.Field<ToolStripLabel>(mainForm, "lbUser").Text);
            Assert.Equal("v2.0.1", Ui.Field<ToolStripLabel>(mainForm, "lbVersion").Text);
            Assert.Equal(mainForm.Handle, WcfServer.GetSevice().GetInsuranceBrowserHandle());
            Assert.Same(appForm, mainForm.SelectedChild);
            Assert.NotNull(link(portal, "javascript:ClientObject.StartWeb(1)"));
            Assert.NotNull(link(portal, "javascript:ClientObject.RightMenu('7')"));

            Ui.Pump(() => Process.GetProcessesByName("Proxifier").Any());
            Assert.Contains("POF.ppx", commandLine(Process.GetProcessesByName("Proxifier").Single()));
        }

        /// <summary>
        /// Chooses in the workbench's dialogs: the index in a UrlSelect (and its save box), and
        /// Yes or No for the VPN question.
        /// </summary>
        private static Func<Form, DialogResult> choose(int index, bool save, DialogResult vpn)
        {
            return form =>
            {
                var select = form as UrlSelect;
                if (select == null)
                {
                    return form.GetType().Name == "MessageBoxForm" ? vpn : DialogResult.OK;
                }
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
            Assert.Equal(new[] { "请选择渠道", "请选择网址", "提示" }, seen.Select(t => t.Split(':')[0]));
            Assert.True(Ui.Field<Panel>(mainForm, "panelTop").Visible);
            Assert.Equal("人保 - 代理渠道", Ui.Field<ToolStripLabel>(mainForm, "lbCompAndChannel").Text);
            Assert.Equal("103", MyApplication.CurInsCompInfo.UrlId);
            Assert.Equal(new Uri("http://localhost:3128/"), WebRequest.DefaultWebProxy.GetProxy(new Uri("http://insurer.example/")));
            Assert.Equal("12", new DefaultConfig("zhangsan").GetDefaultChannelId("1"));
            Assert.Equal("103", new DefaultConfig("zhangsan").GetDefaultUrlId("12"));

            // The saved channel and url are not asked again; without the VPN the proxy is off.
            var first = mainForm.SelectedChild;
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
            return Process.GetProcesses().Where(p => p.Id != Process.GetCurrentProcess().Id && File.Exists("/proc/" + p.Id + "/cmdline") && commandLine(p).Contains(text)).ToList();
        }

        [Fact]
        public void NewWindowStartsTheProgramOrTheLauncherForIeCompanies()
        {
            // 阳光 opens in IE tabs: CppLauncher.exe, which asks the companion client for its state.
            var mark = stands.Mark;
            clickPortal("javascript:ClientObject.StartWeb(6)", () => started("CppLauncher.exe").Any());
            Ui.Pump(() => stands.Printed(mark).Any(l => l.Contains("GetInfo")));
            var launcher = started("CppLauncher.exe").Single();
            Assert.Contains(Uri.EscapeDataString("阳光").ToLower(), commandLine(launcher).ToLower());
            launcher.Kill();

            // 华海 opens in Chromium: this program again, with the company as its argument.
            var company = System.Web.HttpUtility.UrlEncode("\"华海\"");
            var arguments = new List<string>();
            clickPortal("javascript:ClientObject.StartWeb(3)", () =>
            {
                arguments.AddRange(started(company).Select(commandLine));
                return arguments.Any();
            });
            Assert.Contains(" " + Application.ExecutablePath + " %7b", arguments.First());
        }

        [Fact]
        public void IeBrowserHandsTheCompanyToTheCompanionClient()
        {
            appForm.defaultConfig.SetDefaultOption("5", "IEToolBar");
            var mark = stands.Mark;
            clickPortal("javascript:ClientObject.StartWeb(5)", () => stands.Printed(mark).Any(l => l.Contains("StartIE")));
            var printed = stands.Printed(mark);
            Assert.Contains(printed, l => l.Contains("SaveInfo") && l.Contains("平安") && l.Contains("pa001"));
            Assert.Contains(printed, l => l.Contains("StartIE True"));
        }

        [Fact]
        public void CompanyWithoutUrlSaysSo()
        {
            var answered = Ui.Answered;
            var seen = clickPortal("javascript:ClientObject.StartWeb(7)", () => Ui.Answered > answered);
            Assert.Contains(seen, t => t.Contains("未配置保险公司网址"));
            Assert.Same(appForm, mainForm.SelectedChild);
        }
    }
}
