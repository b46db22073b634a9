/*
 * Checks MainForm's work that needs no server by building it the way the program does and reading
 * the results back from static `MyApplication` state, private fields and the files it writes. Each
 * test that writes files first sets `MyApplication` to a user or client code from `Ui.Unique`, so
 * its config, cache or record file starts empty and is not shared with another test. Private
 * handlers are reached by reflection through `Ui.Click`, and modal boxes are answered through
 * `Ui.Answer`, which also returns what each box showed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using InsuranceBrowserLib;
using InsuranceHelper;
using InsuranceHelper.Database;
using InsuranceHelper.Util;
using Newtonsoft.Json;
using ALSAVIA.WinFormUI;
using Xunit;

namespace InsuranceBrowser.Tests
{
    /// <summary>
    /// The shell's jobs that need no server, through MainForm as the program builds it.
    /// </summary>
    public class MainFormTests
    {
        [Fact]
        public void StartArgumentSetsTheCompanyAndBadInputShowsTheMessage()
        {
            // The info is serialized to JSON and then URL-encoded, the form the string constructor
            // takes; the asserts read static `MyApplication.CurInsCompInfo`, so building the form
            // changes shared state.
            var info = new InsCompInfo() { CompName = "人保", ChannelName = "渠道一", ClientCode = "zbtf", CompUrl = "http://localhost/" };
            using (new MainForm(HttpUtility.UrlEncode(JsonConvert.SerializeObject(info))))
            {
                Assert.Equal("人保", MyApplication.CurInsCompInfo.CompName);
                Assert.Equal("zbtf", MyApplication.CurInsCompInfo.ClientCode);
            }

            // A malformed argument shows exactly one box and leaves the company set by the first
            // form in place.
            var seen = Ui.Answer(DialogResult.OK, () => new MainForm("{not json").Dispose());
            Assert.Single(seen);
            Assert.Equal("人保", MyApplication.CurInsCompInfo.CompName);
        }

        [Fact]
        public void PolicyRecordPanelShowsFailedAndTodaysRecordsThenAddsAndUpdates()
        {
            // The record file is keyed by client code and user name, the same pair the form reads
            // from `CurInsCompInfo`, so both sides see one file.
            MyApplication.CurInsCompInfo = new InsCompInfo() { ClientCode = Ui.Unique("c"), AccountInfo = new AccountInfo() { UserName = "u1" } };
            var util = new PolicyRecordUtil(MyApplication.CurInsCompInfo.ClientCode, "u1");
            var yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
            var today = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // A record's ID is its number followed by its insurance type, e.g. P1 with type "0"
            // gives P10. The panel is expected to show yesterday's failed P10 and today's P31, but
            // not yesterday's successful P20.
            util.Save(new List<PolicyRecord>()
            {
                new PolicyRecord() { ID = "P10", PolicyNo = "P1", InsuranceType = "0", Successful = false, DateTime = yesterday },
                new PolicyRecord() { ID = "P20", PolicyNo = "P2", InsuranceType = "0", Successful = true, DateTime = yesterday },
                new PolicyRecord() { ID = "P31", PolicyNo = "P3", InsuranceType = "1", Successful = true, DateTime = today }
            });

            using (var form = new MainForm(new ZFormChild()))
            {
                Ui.Click(form, "textToolStripMenuItem_Click");
                form.InitPolicyRecord();
                var panel = Ui.Field<Panel>(form, "panel");
                // Panel controls are named after record IDs, and sorting the names makes the check
                // independent of the order they were added in.
                Assert.Equal(new[] { "P10", "P31" }, panel.Controls.Cast<Control>().Select(c => c.Name).OrderBy(n => n));

                // A new record, identified by the apply number when there is no policy number.
                form.AddRecord("A9", "", "Y1", "0", false);
                // With no policy number the apply number A9 plus type "0" gives A90.
                Assert.Contains(util.ReadFile(), r => r.ID == "A90");
                // The failed one succeeds; the final one does not change.
                form.AddRecord("", "P1", "Y2", "0", true);
                // The panel count stays at three: A90 joins P10 and P31, and the two updates add
                // no control.
                form.AddRecord("", "P3", "Y3", "1", false);
                Assert.Equal(3, panel.Controls.Count);
            }

            // This is read after the form is disposed, so it checks what was persisted, not what
            // was only shown.
            var saved = util.ReadFile().ToDictionary(r => r.ID);
            Assert.False(saved["A90"].Successful);
            Assert.Equal("Y1", saved["A90"].PrintNo);
            // A new record is stamped with the current time.
            Assert.Equal(DateTime.Now.Date, Convert.ToDateTime(saved["A90"].DateTime).Date);
            Assert.True(saved["P10"].Successful);
            Assert.Equal("Y2", saved["P10"].PrintNo);
            Assert.True(saved["P31"].Successful);
            Assert.Null(saved["P31"].PrintNo);
        }

        [Fact]
        public void RestoreConfigRemovesTheDefaultsOnlyWhenConfirmed()
        {
            MyApplication.UserInfo = new ManInfo() { manNo = Ui.Unique("m") };
            var config = new DefaultConfig(MyApplication.UserInfo.manNo);
            config.SetDefaultOption("7", "newTab");
            config.Save();

            using (var form = new MainForm(new ZFormChild()))
            {
                // Cancel still shows the one confirmation, but the saved option survives.
                Assert.Single(Ui.Answer(DialogResult.Cancel, () => Ui.Click(form, "btnRestoreConfig_Click")));
                Assert.Equal("newTab", new DefaultConfig(MyApplication.UserInfo.manNo).GetDefaultOptionName("7"));

                Assert.Single(Ui.Answer(DialogResult.OK, () => Ui.Click(form, "btnRestoreConfig_Click")));
                Assert.Null(new DefaultConfig(MyApplication.UserInfo.manNo).GetDefaultOptionName("7"));
            }
        }

        [Fact]
        public void BatchUploadButtonShowsExactlyWhileTheCacheHoldsPages()
        {
            MyApplication.UserInfo = new ManInfo() { manNo = Ui.Unique("m") };
            using (var form = new MainForm(new ZFormChild()))
            {
                // Showing the form and settling lets its delayed start run inside this test.
                form.Show();
                Ui.Settle();
                var button = Ui.Field<ToolStripButton>(form, "btnSubmitAll");
                // `checkData` reads the user's `CacheData`, and the button's `Available` follows
                // whether the cache holds any item.
                form.checkData();
                Assert.False(button.Available);

                var cache = new CacheData(MyApplication.UserInfo.manNo);
                var item = new CacheItem() { Html = "<html/>", Json = "{}" };
                cache.Add(item);
                form.checkData();
                Assert.True(button.Available);

                cache.Remove(item);
                form.checkData();
                Assert.False(button.Available);
            }
        }

        [Fact]
        public void SplitFillsTheToolbarAndLeavesRoomForTheBatchButton()
        {
            MyApplication.UserInfo = new ManInfo() { manNo = Ui.Unique("m") };
            using (var form = new MainForm(new ZFormChild()))
            {
                form.Show();
                Ui.Settle();
                form.WindowState = FormWindowState.Normal;
                var strip = Ui.Field<ToolStrip>(form, "toolStrip");
                var split = Ui.Field<ToolStripLabel>(form, "lbSplit");
                var batch = Ui.Field<ToolStripButton>(form, "btnSubmitAll");
                form.SetToolBarVisible(true);
                // This sums every item except the split label, including the hidden batch button,
                // each with its horizontal margin.
                var others = strip.Items.Cast<ToolStripItem>().Where(i => i != split).Sum(i => i.Width + i.Margin.Horizontal);

                // The strip spans the window, so resizing the window moves the right-hand items.
                form.Width += others + 300 - strip.Width;
                // With 300 pixels spare, the split takes 299 plus the hidden batch button's width
                // and margin, keeping room for that button to appear.
                Assert.Equal(others + 300, strip.Width);
                Assert.Equal(299 + batch.Width + batch.Margin.Horizontal, split.Width);

                new CacheData(MyApplication.UserInfo.manNo).Add(new CacheItem() { Html = "<html/>" });
                form.checkData();
                // Once the cache holds a page the batch button is shown and takes its space back,
                // leaving the split 299.
                Assert.Equal(299, split.Width);

                // Shrinking by 500 would make the split's share negative; it stops at 5.
                form.Width -= 500;
                Assert.Equal(5, split.Width);
            }
        }
    }
}
