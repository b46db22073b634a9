/*
 * Drives the catch centre end to end, once for each row of Insurers, against the insurer stands
 * and the platform store shared through the "stands" collection. open clicks the portal link, then
 * picks company, 直销渠道 and account, and pumps until isLoading is false. query fills plate, insured
 * and date and clicks 查询 through run. run performs an action with a responder that answers
 * windows, then waits for the worker and settles. uploads re-reads the store folder on every
 * access, so a count taken before an action can be compared with one taken after it. Several tests
 * point the shared CustomizeInfo.ServerUrl at a closed local port and open a second catch centre
 * to check how failures are shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ALSAVIA.WinFormUI;
using InsuranceBrowser.CatchPolicy;
using InsuranceHelper;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using XPTable.Models;
using Xunit;

namespace InsuranceBrowser.Tests
{
    /// <summary>
    /// The catch centre as the portal opens it, against the insurers' systems and the platform
    /// started from stubs/ (policies in stubs/InsurerServer/policies.json, all on 2026-03-16).
    /// </summary>
    [Collection("stands")]
    public class CatchCentreTests : Workbench
    {
        /// <summary>
        /// Holds the catch centre opened most recently; each open replaces it, so control, table,
        /// rows and loading read from the newest form after a second open.
        /// </summary>
        private CatchPolicyForm form;

        public CatchCentreTests(Stands stands)
            : base(stands)
        {
        }

        /// <summary>
        /// Company, account, the plate of a commercial and a compulsory policy, their insured, and
        /// how many policies the account has on 2026-03-16.
        /// </summary>
        public static IEnumerable<object[]> Insurers
        {
            get
            {
                // The fifth value is compared with rows.Count after query("", ""). The plate must
                // match exactly two rows, one 商业 and one 交强, and the insured must also match two
                // rows, as QueryFillsTheTableAcrossPagesByDatePlateAndInsured asserts.
                yield return new object[] { "人保", "人保主账号", "川A12345", "张伟", 57 };
                yield return new object[] { "太平洋", "太平洋账号", "沪A12345", "周杰", 24 };
                yield return new object[] { "华海", "华海账号", "鲁B12345", "孙丽", 14 };
                yield return new object[] { "太平", "太平账号", "粤B12345", "黄强", 14 };
            }
        }

        /// <summary>
        /// The field is looked up by a name string, so the compiler does not check it against the
        /// form's designer fields.
        /// </summary>
        private T control<T>(string name)
        {
            return Ui.Field<T>(form, name);
        }

        private Table table
        {
            get { return control<Table>("table"); }
        }

        private List<Row> rows
        {
            // Builds a new list on each read. A list kept in a variable, such as pair below, keeps
            // pointing at the same Row objects after later actions.
            get { return table.TableModel.Rows.Cast<Row>().ToList(); }
        }

        private bool loading
        {
            // run and open stop pumping when this flag is false; the tests use it as the sign that
            // the form's background work has ended.
            get { return Ui.Field<bool>(form, "isLoading"); }
        }

        /// <summary>
        /// Opens the catch centre and chooses the company, its 直销渠道 and the account; the
        /// strategy logs in meanwhile. Returns the windows shown.
        /// </summary>
        private List<string> open(string company, string account)
        {
            clickPortal("javascript:ClientObject.StartCatchPolicy()", () => mainForm.SelectedChild is CatchPolicyForm);
            form = (CatchPolicyForm)mainForm.SelectedChild;
            // The boxes are set in cascade order: choosing a company fills cbChannel, and choosing
            // a channel fills cbAccount. The later lookups find their items only after the earlier
            // choice.
            var companies = control<ZComboBox>("cbCompany");
            companies.SelectedIndex = companies.Items.IndexOf(company);
            var channels = control<ZComboBox>("cbChannel");
            channels.SelectedIndex = channels.Items.IndexOf("直销渠道");
            var accounts = control<ZComboBox>("cbAccount");
            // Account items read "name (urlName)", for example "tp2 (网址)" in CatchPolicyFormTests,
            // so the account is matched by prefix.
            var index = accounts.Items.Cast<string>().ToList().FindIndex(a => a.StartsWith(account));
            // On every pump step the account is set again if its index has moved away from index.
            // Pumping ends once loading is false, and the windows shown meanwhile are returned.
            return Ui.PumpUntil(() =>
            {
                if (accounts.SelectedIndex != index)
                {
                    accounts.SelectedIndex = index;
                }
                return !loading;
            });
        }

        /// <summary>
        /// Runs a catch-centre action and waits until its worker ended and its windows are answered.
        /// </summary>
        private List<string> run(Action action, Func<Form, DialogResult> respond = null)
        {
            // By default, MessageBoxForm windows are answered Yes, which also accepts questions
            // such as 是否导出错误数据?. Every other window is answered OK.
            return Ui.Answer(respond ?? (f => f.GetType().Name == "MessageBoxForm" ? DialogResult.Yes : DialogResult.OK), () =>
            {
                action();
                // Waits for the worker the action started and then settles, so assertions after
                // run see its results in the table and the store.
                Ui.Pump(() => !loading);
                Ui.Settle();
            });
        }

        private void query(string plate, string insured)
        {
            control<ZTextBoxEx>("tbCarNo").Text = plate;
            control<ZTextBoxEx>("tbCustomer").Text = insured;
            // The date is set on every query. An empty plate or insured leaves that filter open,
            // which is how query("", "") returns all count rows.
            control<ZDateTimePicker>("tbDatetime").Text = "2026-03-16";
            run(() => Ui.Click(form, "btQuery_Click"));
        }

        /// <summary>
        /// The uploads the platform accepted, newest last.
        /// </summary>
        private List<JObject> uploads
        {
            // The order comes from sorting the file names alone, so "newest last" holds only if
            // the store names its files in upload order.
            get { return Directory.GetFiles(stands.Store).OrderBy(f => f).Select(f => JObject.Parse(File.ReadAllText(f))).ToList(); }
        }

        [Theory]
        [MemberData(nameof(Insurers))]
        public void LoginSaysWhenThePasswordIsWrongOrTheHostIsUnreachable(string company, string account, string plate, string insured, int count)
        {
            // The account's entry in MyApplication.CompAndChannelResponse is changed in place.
            // Each following open is expected to log in with the changed password or URL. The real
            // password is kept so the third open fails on the host rather than on the password.
            var detail = MyApplication.CompAndChannelResponse.Single(c => c.compName == company).channelList.SelectMany(c => c.detail).First(d => d.accountName == account);
            var password = detail.password;
            open(company, account);
            // Login is called directly on the strategy the form created, and it must succeed with
            // the stand's password.
            Assert.True(Ui.Field<ICatchPolicy>(form, "catchPolicy").Login());
            // Each later open in this file is preceded by adding appForm to the main form again.
            mainForm.AddTableForm(appForm);

            detail.password = "wrong";
            Assert.Contains(open(company, account), t => t.Contains("用户名或密码错误"));
            mainForm.AddTableForm(appForm);

            detail.password = password;
            // The .invalid top-level domain is reserved and never resolves, so the login cannot
            // connect and the windows shown must mention 连接.
            detail.compUrls = "http://insurer.invalid/";
            Assert.Contains(open(company, account), t => t.Contains("连接"));
        }

        [Theory]
        [MemberData(nameof(Insurers))]
        public void QueryFillsTheTableAcrossPagesByDatePlateAndInsured(string company, string account, string plate, string insured, int count)
        {
            // A successful login shows no window at all.
            Assert.Empty(open(company, account));
            query("", "");
            Assert.Equal(count, rows.Count);
            // Columns as this file uses them: 0 row index in Tag, 1 check box, 2 policy number, 3
            // plate, 4 insured, 5 type (商业 or 交强), 7 upload action, 8 state with its report.
            Assert.All(rows, r => Assert.Equal(9, r.Cells.Length));
            // The tags must run 0 to count-1 in order; for 57 rows that is 0…56. This proves the
            // pages were joined without gaps or repeats.
            Assert.Equal(Enumerable.Range(0, count).Cast<object>(), rows.Select(r => r.Cells[0].Tag));

            query(plate, "");
            // Sorting with t == "商业" as the key puts 商业 first whatever the table order. Comparing
            // with a two-element array also requires exactly two rows, one of each type.
            Assert.Equal(new[] { "商业", "交强" }, rows.Select(r => r.Cells[5].Text).OrderByDescending(t => t == "商业"));
            Assert.All(rows, r => Assert.Equal(plate, r.Cells[3].Text));
            query("", insured);
            Assert.Equal(2, rows.Count);
            Assert.All(rows, r => Assert.Equal(insured, r.Cells[4].Text));
        }

        [Theory]
        [MemberData(nameof(Insurers))]
        public void UploadOfARowTurnsItsStateGreenOrRedWithAReport(string company, string account, string plate, string insured, int count)
        {
            open(company, account);
            query(plate, "");
            var uploaded = uploads.Count;
            // Clicks the upload cell of the first row; its state cell must read 成功 in green, and
            // exactly one new file must reach the store.
            run(() => Ui.ClickCell(table, 0, 7));
            Assert.Equal("成功", rows[0].Cells[8].Text);
            Assert.Equal(System.Drawing.Color.Green, rows[0].Cells[8].ForeColor);
            Assert.Equal("save", (string)uploads.Last()["operation"]);
            Assert.Equal(uploaded + 1, uploads.Count);

            // The platform cannot be reached from a second catch centre.
            MyApplication.CustomizeInfo.ServerUrl = "http://localhost:9/ws";
            mainForm.AddTableForm(appForm);
            // This catch centre is opened after ServerUrl changed, so its upload fails and the
            // state turns red.
            open(company, account);
            query(plate, "");
            run(() => Ui.ClickCell(table, 0, 7));
            Assert.Equal("失败", rows[0].Cells[8].Text);
            Assert.Equal(System.Drawing.Color.Red, rows[0].Cells[8].ForeColor);
            // Clicking the red state cell shows exactly one window. Split with a limit of 2 cuts
            // at the first ':' only, so any colons inside the report are kept, and the report must
            // start with 上传异常.
            Assert.StartsWith("上传异常", Assert.Single(run(() => Ui.ClickCell(table, 0, 8))).Split(new[] { ':' }, 2)[1].Trim());
        }

        [Theory]
        [MemberData(nameof(Insurers))]
        public void UploadByPolicyNumber(string company, string account, string plate, string insured, int count)
        {
            open(company, account);
            query(plate, "");
            // The second row's policy number is submitted by hand; a window starting with 上传成功
            // must appear, and the number must be in the newest upload.
            control<ZTextBoxEx>("tbPolicy").Text = rows[1].Cells[2].Text;
            Assert.Contains(run(() => Ui.Click(form, "btSubmit_Click")), t => t.StartsWith("上传成功"));
            var number = rows[1].Cells[2].Text;
            Assert.Contains(number, uploads.Last().ToString());

            // The platform cannot be reached: the report window belongs to the catch centre.
            MyApplication.CustomizeInfo.ServerUrl = "http://localhost:9/ws";
            mainForm.AddTableForm(appForm);
            open(company, account);
            // Only the number is typed in this time, without a query, so the upload goes straight
            // to the unreachable platform.
            control<ZTextBoxEx>("tbPolicy").Text = number;
            Assert.Contains(run(() => Ui.Click(form, "btSubmit_Click")), t => t.Contains(": 上传异常"));
            // After the failed submit, the state label must be hidden.
            Assert.False(control<Label>("lbState").Visible);
        }

        [Theory]
        [MemberData(nameof(Insurers))]
        public void CoInsuranceUploadsTwoPoliciesOfOnePlateCommercialFirst(string company, string account, string plate, string insured, int count)
        {
            open(company, account);
            query("", "");
            var gongbao = control<LinkLabel>("lbGongbaoSubmit");
            rows[0].Cells[1].Checked = true;
            // One checked row gives 请选择两张保单. Checking a second row whose plate differs from row 0
            // gives 所选择的两张保单车牌不一致.
            Assert.Equal(new[] { ": 请选择两张保单" }, run(() => Ui.ClickLink(gongbao)));
            rows.First(r => r.Cells[3].Text != rows[0].Cells[3].Text).Cells[1].Checked = true;
            Assert.Equal(new[] { ": 所选择的两张保单车牌不一致" }, run(() => Ui.ClickLink(gongbao)));

            query(plate, "");
            // The plate query leaves exactly the commercial and compulsory policy of one car, and
            // both are checked.
            rows.ForEach(r => r.Cells[1].Checked = true);
            run(() => Ui.ClickLink(gongbao));
            Assert.All(rows, r => Assert.Equal("成功", r.Cells[8].Text));
            var upload = uploads.Last();
            Assert.Equal("saveMore", (string)upload["operation"]);
            var commercial = rows.Single(r => r.Cells[5].Text == "商业").Cells[2].Text;
            var compulsory = rows.Single(r => r.Cells[5].Text == "交强").Cells[2].Text;
            var first = upload.ToString().IndexOf(commercial);
            // The commercial number must appear in the saveMore upload at or before the compulsory
            // one. If the commercial number is missing, IndexOf gives -1 and falls outside the
            // range.
            Assert.InRange(first, 0, upload.ToString().IndexOf(compulsory));
        }

        [Theory]
        [MemberData(nameof(Insurers))]
        public void UploadAllAndPureDataUploadEveryCheckedRowAndUncheckTheSuccesses(string company, string account, string plate, string insured, int count)
        {
            open(company, account);
            query("", "");
            var progress = new List<string>();
            // Records every text the progress label takes; empty texts are dropped below, so a
            // cleared label between steps does not matter.
            control<Label>("lbProgress").TextChanged += (s, e) => progress.Add(((Label)s).Text);
            var pair = rows.Where(r => r.Cells[3].Text == plate).ToList();
            pair.ForEach(r => r.Cells[1].Checked = true);
            var uploaded = uploads.Count;
            run(() => Ui.ClickLink(control<LinkLabel>("lbAllSubmit")));
            // Two checked rows give exactly the steps 1/2 and 2/2.
            Assert.Equal(new[] { "进度: 1/2", "进度: 2/2" }, progress.Where(t => t != ""));
            Assert.All(pair, r => Assert.Equal("成功", r.Cells[8].Text));
            // Only the pair was checked and both succeeded, so after upload-all no row is left
            // checked.
            Assert.All(rows, r => Assert.False(r.Cells[1].Checked));

            pair[0].Cells[1].Checked = true;
            run(() => Ui.ClickLink(control<LinkLabel>("lbsubmitOnlyData")));
            // Three new uploads: two from upload-all and one from the pure-data upload of a single
            // row.
            Assert.Equal(uploaded + 3, uploads.Count);
            // arguments.json holds JSON as a string, so it is parsed a second time to read
            // isPureData.
            Assert.Equal("1", (string)JObject.Parse((string)uploads.Last()["arguments"]["json"])["isPureData"]);
        }

        [Theory]
        [MemberData(nameof(Insurers))]
        public void ImportedPolicyNumbersCanBeUploaded(string company, string account, string plate, string insured, int count)
        {
            open(company, account);
            query(plate, "");
            var number = rows[1].Cells[2].Text;
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet();
            sheet.CreateRow(0).CreateCell(0).SetCellValue("保单号");
            // Row 0 is the header and row 1 is never created, so import must read past a missing
            // row to find the number.
            sheet.CreateRow(2).CreateCell(0).SetCellValue(number);
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            using (var file = File.Create(path))
            {
                book.Write(file);
            }
            control<OpenFileDialog>("openFileDialog").FileName = path;
            run(() => Ui.ClickLink(control<LinkLabel>("lbImport")));
            // The import replaces the table with just the imported number, which can then be
            // uploaded like a queried row.
            Assert.Equal(number, rows.Single().Cells[2].Text);
            run(() => Ui.ClickCell(table, 0, 7));
            Assert.Equal("成功", rows[0].Cells[8].Text);
            Assert.Contains(number, uploads.Last().ToString());
        }

        [Theory]
        [MemberData(nameof(Insurers))]
        public void ApplyPoliciesGoThroughSaveVehicleWithTheirCountAndReports(string company, string account, string plate, string insured, int count)
        {
            open(company, account);
            control<ZDateTimePicker>("tbDatetime").Text = "2026-03-16";
            var seen = run(() => Ui.Click(form, "btnSubmitApplyPolicy_Click"));
            // The stands hold two 投保单 for that date; each one is reported in the summary window
            // and goes through saveVehicle.
            Assert.Contains("提示: 一共 2 张投保单, 上传成功: 2 张, 失败: 0 张", seen);
            Assert.Equal("saveVehicle", (string)uploads.Last()["operation"]);

            MyApplication.CustomizeInfo.ServerUrl = "http://localhost:9/ws";
            mainForm.AddTableForm(appForm);
            open(company, account);
            control<ZDateTimePicker>("tbDatetime").Text = "2026-03-16";
            // Yes to 是否导出错误数据? opens the reports' folder in explorer.exe (its stand-in here).
            seen = run(() => Ui.Click(form, "btnSubmitApplyPolicy_Click"));
            Assert.Contains("提示: 一共 2 张投保单, 上传成功: 0 张, 失败: 2 张", seen);
            Assert.Contains("提示: 是否导出错误数据?", seen);
            // With the platform unreachable, one error report per failed 投保单 is written into the
            // Apply folder under the form's errorPath.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(Ui.Field<string>(form, "errorPath"), "Apply")).Length);
            // The apply-state label is cleared once the run ends.
            Assert.Equal("", control<Label>("lbApplySate").Text);
        }

        [Fact]
        public void SwitchingAccountOrCompanyClosesTheStrategyAndClosingIsRefusedWhileWorking()
        {
            open("人保", "人保主账号");
            query("", "");
            var strategy = Ui.Field<ICatchPolicy>(form, "catchPolicy");
            var accounts = control<ZComboBox>("cbAccount");
            Ui.PumpUntil(() =>
            {
                // Switches to the second account on every pump step until loading ends.
                accounts.SelectedIndex = 1;
                return !loading;
            });
            // A new account must bring a new strategy object and leave the table empty and hidden.
            Assert.NotSame(strategy, Ui.Field<ICatchPolicy>(form, "catchPolicy"));
            Assert.Empty(rows);
            Assert.False(control<Panel>("plTable").Visible);

            query("", "");
            control<ZComboBox>("cbCompany").SelectedIndex = control<ZComboBox>("cbCompany").Items.IndexOf("华海");
            // Changing the company replaces the strategy at once, before its login ends, and
            // clears the table. The pump afterwards lets that login finish.
            Assert.IsType<Huahai>(Ui.Field<ICatchPolicy>(form, "catchPolicy"));
            Assert.Empty(rows);
            Assert.False(control<Panel>("plTable").Visible);
            Ui.PumpUntil(() => !loading);

            // Starts a query and closes the form at once while it is loading. Closing must be
            // refused with a warning, and the form must stay alive.
            var seen = Ui.Answer(DialogResult.OK, () =>
            {
                Ui.Click(form, "btQuery_Click");
                form.Close();
            });
            Assert.Contains(seen, t => t.Contains("正在执行操作, 不可关闭"));
            Assert.False(form.IsDisposed);
            // An empty action waits for the query's worker to end and answers its windows, so the
            // form is left idle.
            run(() => { });
        }
    }
}
