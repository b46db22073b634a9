/*
 * Exercises the catch centre without any server. The constructor fills MyApplication's user,
 * settings and six companies, builds the main form with an InsuranceAppForm, shows it and adds the
 * app form; Dispose disposes the main form. openCatchCentre calls StartCatchPolicy through
 * JavaScriptBound, as the portal page's link does, and takes the selected child form. openWith
 * also picks a company with one channel and one account and pumps until the failed login ends.
 * workbook writes policy-number sheets with gaps for the import tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using ALSAVIA.WinFormUI;
using InsuranceBrowser.CatchPolicy;
using InsuranceBrowser.InsuranceBrowser.CefHanderForInsuranceAppForm;
using InsuranceBrowserLib;
using InsuranceHelper;
using InsuranceHelper.Database;
using InsuranceHelper.WebReference;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using XPTable.Models;
using Table = XPTable.Models.Table;
using Xunit;

namespace InsuranceBrowser.Tests
{
    /// <summary>
    /// The platform page and the catch centre it opens, without servers: the insurer hosts are a
    /// closed port of this machine.
    /// </summary>
    public class CatchPolicyFormTests : IDisposable
    {
        /// <summary>
        /// Every account's compUrls and the platform's ServerUrl (Closed + "ws") are built from
        /// this address.
        /// </summary>
        private const string Closed = "http://localhost:9/";
        private readonly MainForm mainForm;
        private readonly InsuranceAppForm appForm;

        private static compAndChannelResponse comp(int id, string code, string name, params channelResponse[] channels)
        {
            return new compAndChannelResponse() { compId = id, iconCode = code, compName = name, channelList = channels };
        }

        private static channelResponse channel(int id, string name, params insurDetailInfo[] details)
        {
            return new channelResponse() { channelId = id, channelName = name, detail = details };
        }

        private static insurDetailInfo account(string accountName, string clientCode)
        {
            // The account name doubles as accId and username, the id is "u" plus the name, and
            // clientCode decides which strategy the form creates.
            return new insurDetailInfo() { id = "u" + accountName, urlName = "网址", compUrls = Closed, clientCode = clientCode, accId = accountName, accountName = accountName, username = accountName, password = "pw" };
        }

        public CatchPolicyFormTests()
        {
            // The user number is unique for each test instance.
            // GetUserInfoSignsTheUserWithTheTimestamp reads it back and hashes the password
            // "secret".
            MyApplication.UserInfo = new ManInfo() { name = "张三", manNo = "m" + Guid.NewGuid().ToString("N").Substring(0, 8), password = "secret", manId = 7, deptId = "3" };
            MyApplication.CustomizeInfo = new Customize() { CompCode = "POF", Version = "1.0", ServerUrl = Closed + "ws" };
            // 太平 lists 渠道B before 渠道A to check the sorting. 阳光 (client code "yg") is not among the
            // companies the form is expected to offer, and 平安's account carries the unsupported
            // code "xx".
            MyApplication.CompAndChannelResponse = new[]
            {
                comp(1, "tp", "太平", channel(11, "渠道B", account("tp1", "tp")), channel(12, "渠道A", account("tp2", "tp"), account("tp3", "tp"))),
                comp(2, "yg", "阳光", channel(21, "渠道", account("yg1", "yg"))),
                comp(3, "zbtf", "人保", channel(31, "渠道", account("rb1", "zbtf"))),
                comp(4, "hh", "华海", channel(41, "渠道", account("hh1", "hh"))),
                comp(5, "pa", "平安", channel(51, "渠道", account("pa1", "xx"))),
                comp(6, "tpy", "太平洋", channel(61, "渠道", account("tpy1", "tpy")))
            };
            ManInfo manInfo = null;
            InsCompInfo insCompInfo = null;
            Customize customize = null;
            compAndChannelResponse[] comps = null;
            appForm = new InsuranceAppForm();
            // The constructor takes its arguments by reference, and all four are passed as null
            // here; the data the form uses comes from MyApplication above.
            mainForm = new MainForm(appForm, ref manInfo, ref insCompInfo, ref customize, ref comps);
            mainForm.Show();
            Ui.Settle();
            mainForm.AddTableForm(appForm);
        }

        public void Dispose()
        {
            mainForm.Dispose();
        }

        /// <summary>
        /// The portal page's 抓单中心 link.
        /// </summary>
        private CatchPolicyForm openCatchCentre()
        {
            // This is the same call the portal page's 抓单中心 link makes; the catch centre is then
            // the main form's selected child.
            new JavaScriptBound(appForm).StartCatchPolicy();
            return (CatchPolicyForm)mainForm.SelectedChild;
        }

        private static bool loading(CatchPolicyForm form)
        {
            return Ui.Field<bool>(form, "isLoading");
        }

        [Fact]
        public void CatchCentreOffersTheSupportedCompaniesAndCascadesChannelAndAccount()
        {
            var form = openCatchCentre();
            var cbCompany = Ui.Field<ZComboBox>(form, "cbCompany");
            var cbChannel = Ui.Field<ZComboBox>(form, "cbChannel");
            var cbAccount = Ui.Field<ZComboBox>(form, "cbAccount");
            // The expected order uses the current culture's string order, so the test follows the
            // machine's culture. 阳光 is left out although it is in the data.
            var names = new[] { "太平", "人保", "华海", "平安", "太平洋" }.OrderBy(n => n, StringComparer.CurrentCulture).ToArray();
            Assert.Equal(names, cbCompany.Items.Cast<string>());

            // Two channels, sorted: nothing chosen until the user picks one.
            cbCompany.SelectedIndex = Array.IndexOf(names, "太平");
            Assert.Equal(new[] { "渠道A", "渠道B" }, cbChannel.Items.Cast<string>());
            Assert.Equal(-1, cbChannel.SelectedIndex);
            cbChannel.SelectedIndex = 0;
            // Account items combine the account name with its urlName in parentheses.
            Assert.Equal(new[] { "tp2 (网址)", "tp3 (网址)" }, cbAccount.Items.Cast<string>());
            Assert.Equal(-1, cbAccount.SelectedIndex);

            // One channel with one account: both are chosen, and the strategy starts logging in.
            cbCompany.SelectedIndex = Array.IndexOf(names, "华海");
            Assert.Equal(0, cbChannel.SelectedIndex);
            Assert.Equal(0, cbAccount.SelectedIndex);
            // The strategy type is set as soon as the company is chosen; the pump lets its login
            // finish before the test ends.
            Assert.IsType<Huahai>(Ui.Field<ICatchPolicy>(form, "catchPolicy"));
            Ui.PumpUntil(() => !loading(form));
        }

        [Fact]
        public void StrategyFollowsTheAccountsClientCodeAndAnUnknownOneIsNotSupported()
        {
            var form = openCatchCentre();
            var cbCompany = Ui.Field<ZComboBox>(form, "cbCompany");
            var names = cbCompany.Items.Cast<string>().ToList();
            // 太平洋 maps to "tpy" and Taipingyang, 人保 to "zbtf" and Renbao, and 华海 to "hh" and
            // Huahai. Each login is waited out before the next company is chosen.
            foreach (var pair in new Dictionary<string, Type>() { { "太平洋", typeof(Taipingyang) }, { "人保", typeof(Renbao) }, { "华海", typeof(Huahai) } })
            {
                cbCompany.SelectedIndex = names.IndexOf(pair.Key);
                Assert.IsType(pair.Value, Ui.Field<ICatchPolicy>(form, "catchPolicy"));
                Ui.PumpUntil(() => !loading(form));
            }

            // 平安's account carries the client code "xx".
            var seen = Ui.Answer(DialogResult.OK, () => cbCompany.SelectedIndex = names.IndexOf("平安"));
            // The window text is title, colon and message; an empty title leaves it starting with
            // ": ".
            Assert.Equal(new[] { ": 暂不支持, 敬请期待!" }, seen);
            // An unsupported client code leaves the form without any strategy.
            Assert.Null(Ui.Field<ICatchPolicy>(form, "catchPolicy"));
        }

        [Fact]
        public void StrategiesLeaveTls12OnAndRefuseCertificateErrorsOfTheInsurersHost()
        {
            var form = openCatchCentre();
            var cbCompany = Ui.Field<ZComboBox>(form, "cbCompany");
            // The request is only passed to the callback as its sender; WebRequest.Create does not
            // send anything.
            var request = WebRequest.Create(Closed.Replace("http:", "https:"));
            foreach (var company in new[] { "人保", "华海", "太平洋" })
            {
                cbCompany.SelectedIndex = cbCompany.Items.IndexOf(company);
                Ui.PumpUntil(() => !loading(form));
                Assert.True(ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12), company);
                // The callback must be set by the strategy by now, since invoking a null delegate
                // would throw. It must reject a host-name mismatch.
                Assert.False(ServicePointManager.ServerCertificateValidationCallback(request, null, null, SslPolicyErrors.RemoteCertificateNameMismatch), company);
            }
            Ui.Settle();
        }

        private static string workbook(IWorkbook book, string extension)
        {
            // Row 2 holds a single space, row 3 is never created, and row 4 holds the second
            // number, so import must skip both blank kinds and yield exactly two numbers.
            var sheet = book.CreateSheet("保单");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("保单号");
            sheet.CreateRow(1).CreateCell(0).SetCellValue("PDAA2026000001");
            sheet.CreateRow(2).CreateCell(0).SetCellValue(" ");
            sheet.CreateRow(4).CreateCell(0).SetCellValue("PDZA2026000002");
            // The same content is saved under several extensions, and the extension alone names
            // the format the file dialog and import must accept.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            using (var file = File.Create(path))
            {
                book.Write(file);
            }
            return path;
        }

        /// <summary>
        /// Chooses a company with one channel and one account and waits until its login gave up.
        /// </summary>
        private CatchPolicyForm openWith(string company)
        {
            var form = openCatchCentre();
            var cbCompany = Ui.Field<ZComboBox>(form, "cbCompany");
            cbCompany.SelectedIndex = cbCompany.Items.IndexOf(company);
            Ui.PumpUntil(() => !loading(form));
            return form;
        }

        private static void import(CatchPolicyForm form, string path)
        {
            Ui.Field<OpenFileDialog>(form, "openFileDialog").FileName = path;
            Ui.Answer(DialogResult.OK, () => Ui.ClickLink(Ui.Field<LinkLabel>(form, "lbImport")));
        }

        [Fact]
        public void ImportReadsPolicyNumbersFromXlsxAndXlsSkippingBlankRowsAndSelectAllTogglesThem()
        {
            var form = openWith("人保");
            var table = Ui.Field<Table>(form, "table");
            // The file dialog's filter (*.xls*) also lets upper-case and macro-enabled workbooks through.
            foreach (var path in new[] { workbook(new XSSFWorkbook(), ".xlsx"), workbook(new HSSFWorkbook(), ".xls"), workbook(new XSSFWorkbook(), ".XLSX"), workbook(new XSSFWorkbook(), ".xlsm") })
            {
                import(form, path);
                Assert.Equal(new[] { "PDAA2026000001", "PDZA2026000002" }, table.TableModel.Rows.Cast<Row>().Select(r => r.Cells[2].Text));
                // The tags restart at 0 after each of the four imports, and only two rows remain,
                // so each import replaces the table rather than adding to it.
                Assert.Equal(new object[] { 0, 1 }, table.TableModel.Rows.Cast<Row>().Select(r => r.Cells[0].Tag));
            }

            var all = Ui.Field<CheckBox>(form, "cbAllSelect");
            // Toggling the select-all box checks and then unchecks column 1 of every row.
            all.Checked = true;
            Assert.All(table.TableModel.Rows.Cast<Row>(), r => Assert.True(r.Cells[1].Checked));
            all.Checked = false;
            Assert.All(table.TableModel.Rows.Cast<Row>(), r => Assert.False(r.Cells[1].Checked));
        }

        [Fact]
        public void FetchFailureKeepsItsMessageInTheStateCellsReport()
        {
            var form = openWith("太平洋");
            var table = Ui.Field<Table>(form, "table");
            import(form, workbook(new XSSFWorkbook(), ".xlsx"));

            // 上传 on the first row: the dialog is confirmed, the insurer cannot be reached.
            Ui.Answer(DialogResult.OK, () => Ui.ClickCell(table, 0, 7));
            // The state cell is read before the worker ends; its text is checked once loading is
            // false.
            var state = table.TableModel.Rows[0].Cells[8];
            Ui.PumpUntil(() => !loading(form));
            Assert.Equal("失败", state.Text);

            var seen = Ui.Answer(DialogResult.OK, () => Ui.ClickCell(table, 0, 8));
            Assert.Single(seen);
            // Because the insurer could not be reached, the cell's report says the fetched data
            // was empty.
            Assert.Contains("数据获取为空:", seen[0]);
        }

        [Fact]
        public void UploadAllIsRefusedWhileEachPolicyMustBePaidFirst()
        {
            // The flag is set on the shared settings before the form opens; upload-all is refused
            // with no company chosen and nothing checked.
            MyApplication.CustomizeInfo.MustShoukuan = true;
            var form = openCatchCentre();
            var seen = Ui.Answer(DialogResult.OK, () => Ui.ClickLink(Ui.Field<LinkLabel>(form, "lbAllSubmit")));
            Assert.Equal(new[] { ": 请每张保单单独上传" }, seen);
        }

        [Fact]
        public void GetUserInfoSignsTheUserWithTheTimestamp()
        {
            // The result holds four comma-separated parts: company code, user number, Unix time in
            // milliseconds, and the MD5 of password plus that time.
            var parts = new JavaScriptBound(appForm).GetUserInfo().Split(',');
            Assert.Equal("POF", parts[0]);
            Assert.Equal(MyApplication.UserInfo.manNo, parts[1]);
            var sent = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(parts[2]));
            Assert.True(Math.Abs((DateTimeOffset.UtcNow - sent).TotalSeconds) < 60);
            // The hash input is the password followed by the timestamp digits, encoded with
            // Encoding.Default. BitConverter gives upper-case pairs such as "0A-1B", and removing
            // the dashes gives "0A1B".
            var md5 = MD5.Create().ComputeHash(Encoding.Default.GetBytes("secret" + parts[2]));
            Assert.Equal(BitConverter.ToString(md5).Replace("-", ""), parts[3]);
        }
    }
}
