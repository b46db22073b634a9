/*
 * Fetches insurance policy data from an insurer's site and uploads it to the server through
 * Service. The user picks company, channel and account in three cascading combo boxes. Picking the
 * account builds insCompInfo, creates the ICatchPolicy implementation that matches its client
 * code, and logs it in on a background thread. Policies are then fetched by a single policy
 * number, or listed in the nine-column table by a query or an Excel import, and uploaded one at a
 * time, as a checked pair, in batch, or as pure data. Long work runs on background threads behind
 * the overlay that ShowLayer and HideLayer manage along with isLoading. Each failure is written as
 * a text report under errorPath, and the report's path is kept in the row's state cell.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ALSAVIA.WinFormUI;
using InsuranceHelper;
using XPTable.Models;
using XPTable.Renderers;
using XPTable.Events;
using System.Drawing;
using System.Threading;
using System.Drawing.Imaging;
using InsuranceHelper.WebReference;
using InsuranceBrowser.CatchPolicy;
using InsuranceHelper.Database;
using Newtonsoft.Json;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
namespace InsuranceBrowser {
    public partial class CatchPolicyForm : ALSAVIA.WinFormUI.ZFormChild {

        private OpaqueLayer m_OpaqueLayer; // 阻止用户操作的遮罩。
        /// <summary>
        /// ShowLayer sets this and HideLayer clears it. FormClosing refuses to close the form while
        /// it is true.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Starts null and is filled on the first read of Service, so one client is reused by every
        /// upload on every thread.
        /// </summary>
        private CompClientServiceImplService _Service;
        /// <summary>
        /// Built on first use with a WebProxy that has no address set and the server URL from the
        /// customize info. Later changes to ServerUrl are not picked up, because the instance is
        /// cached in _Service.
        /// </summary>
        public CompClientServiceImplService Service {
            get {
                if (_Service == null) {
                    _Service = new CompClientServiceImplService();
                    _Service.Proxy = new System.Net.WebProxy();
                    _Service.Url = MyApplication.CustomizeInfo.ServerUrl;
                }
                return _Service;
            }
        }

        /// <summary>
        /// initCbCompany sorts this array in place by company name before it filters the array into
        /// compList.
        /// </summary>
        compAndChannelResponse[] compResponses = MyApplication.CompAndChannelResponse;

        /// <summary>
        /// Replaced with a new, empty instance on every account change and then filled.
        /// GetBaoDanInfoExt and every upload dialog read it, so until an account is selected they
        /// see empty company and channel fields.
        /// </summary>
        InsCompInfo insCompInfo = new InsCompInfo();
        /// <summary>
        /// Kept parallel to cbCompany.Items: item i in the combo is compList[i]. The other handlers
        /// rely on this to turn SelectedIndex into a company.
        /// </summary>
        List<compAndChannelResponse> compList;
        /// <summary>
        /// Filled alongside cbChannel.Items. Lookups by channel index go through
        /// compList[...].channelList instead, and that array was sorted into the same order.
        /// </summary>
        List<channelResponse> channelList;
        /// <summary>
        /// Parallel to cbAccount.Items, because both skip the same details that have a null
        /// accountName. That makes cbAccount.SelectedIndex a valid index here.
        /// </summary>
        List<insurDetailInfo> detailList = new List<insurDetailInfo>();
        /// <summary>
        /// The company-specific fetcher for the current account. Changing the company, channel or
        /// account closes it and sets it to null, and the query, import and submit handlers return
        /// early while it is null.
        /// </summary>
        CatchPolicy.ICatchPolicy catchPolicy;
        /// <summary>
        /// Empty until Load sets it to a per-form folder. SaveErrorInfo writes into it, and account
        /// changes and form closing delete it.
        /// </summary>
        string errorPath = "";

        public CatchPolicyForm() {
            InitializeComponent();
        }

        private void CatchPolicyForm_Load(object sender, EventArgs e) {
            // Fills the company list, shows pure-data upload only to users flagged for it, and
            // sets the date picker to today in the picker's own format.
            initCbCompany();
            lbsubmitOnlyData.Visible = MyApplication.UserInfo.pureDataUpload;
            tbDatetime.Text = DateTime.Now.ToString(tbDatetime.Format);
            // The columns must exist before any rows are added, because the row builders assume
            // nine cells in a fixed order.
            initTableHeader();
            // The 32-hex-digit GUID gives each open form its own report folder, so deleting the
            // folder on close or on an account switch cannot remove another form's reports.
            errorPath = Application.StartupPath + "\\Errors\\" + Guid.NewGuid().ToString("N");
            // The apply-policy upload button is shown only in test mode or for one specific
            // company code.
            if (MyApplication.CustomizeInfo.IsTest || MyApplication.CustomizeInfo.CompCode == "POF") {
                btnSubmitApplyPolicy.Visible = true;
            }
        }

        /// <summary>
        /// 初始化公司
        /// </summary>
        private void initCbCompany() {
            // Clearing first keeps the combo and compList parallel when the method runs again.
            cbCompany.Items.Clear();
            compList = new List<compAndChannelResponse>();
            // Sorts by compName, so the combo lists companies alphabetically and its indexes
            // follow the sorted order.
            Array.Sort(compResponses, delegate(compAndChannelResponse x, compAndChannelResponse y) {
                return x.compName.CompareTo(y.compName);
            });
            foreach (compAndChannelResponse com in compResponses) {
                // Only companies with these five icon codes are offered. They are the same codes
                // that CbAccount_SelectedIndexChanged maps to fetcher classes, although that
                // mapping tests the account's clientCode.
                if (com.iconCode == "pa" || com.iconCode == "tpy" || com.iconCode == "zbtf" || com.iconCode == "hh" || com.iconCode == "tp") {
                    compList.Add(com);
                    cbCompany.Items.Add(com.compName);
                }
            }
        }

        private void CbCompany_SelectedIndexChanged(object sender, EventArgs e) {
            initCbChannel();
        }

        /// <summary>
        /// 初始化渠道
        /// </summary>
        private void initCbChannel() {
            // Resets both dependent lists so that a stale channel or account cannot stay selected
            // under a new company.
            cbChannel.Items.Clear();
            cbAccount.Items.Clear();
            cbChannel.SelectedIndex = -1;
            cbAccount.SelectedIndex = -1;
            // A fetcher logged in for the previous company is closed and the table hidden. Without
            // this, uploads could use the old session.
            if (catchPolicy != null) {
                catchPolicy.Close();
                catchPolicy = null;
                plTable.Visible = false;
            }
            int index = cbCompany.SelectedIndex;
            // With no company selected, the method stops after the reset and leaves the channel
            // and account lists empty.
            if (index < 0) {
                return;
            }
            channelList = new List<channelResponse>();
            channelResponse[] list = compList[index].channelList;
            // Sorts the company's channel array in place. initCbAccount and
            // CbAccount_SelectedIndexChanged index compList[...].channelList by
            // cbChannel.SelectedIndex, so this in-place sort is what keeps those lookups aligned
            // with the combo items.
            Array.Sort(list, delegate(channelResponse x, channelResponse y) {
                return x.channelName.CompareTo(y.channelName);
            });
            foreach (channelResponse cha in list) {
                channelList.Add(cha);
                cbChannel.Items.Add(cha.channelName);
            }
            // When a company has exactly one channel, it is selected for the user.
            if (compList[index].channelList.Length == 1) {
                cbChannel.SelectedIndex = 0;
            }
        }

        private void CbChannel_SelectedIndexChanged(object sender, EventArgs e) {
            initCbAccount();
        }

        /// <summary>
        /// 初始化账户
        /// </summary>
        private void initCbAccount() {
            // Runs on every channel change, so the account list always belongs to the current
            // channel.
            cbAccount.Items.Clear();
            cbAccount.SelectedIndex = -1;
            // As in initCbChannel, switching channel drops the logged-in fetcher and hides the
            // table.
            if (catchPolicy != null) {
                catchPolicy.Close();
                catchPolicy = null;
                plTable.Visible = false;
            }
            int cIndex = cbChannel.SelectedIndex;
            if (cIndex < 0) {
                return;
            }
            int compIndex = cbCompany.SelectedIndex;
            if (compIndex < 0) {
                return;
            }
            // Reads the details through the sorted channel array, so cIndex points at the same
            // channel the combo shows. A null detail array leaves the account list empty.
            insurDetailInfo[] details = compList[compIndex].channelList[cIndex].detail;
            if (details == null) {
                return;
            }
            detailList = new List<insurDetailInfo>();
            // Details without an accountName are skipped in both lists. For example, details [A,
            // unnamed, B] give combo items 0=A and 1=B and detailList [A, B].
            foreach (insurDetailInfo detail in details) {
                if (detail.accountName != null) {
                    // Each account is shown as its name with its urlName in parentheses.
                    cbAccount.Items.Add(detail.accountName + " (" + detail.urlName + ")");
                    detailList.Add(detail);
                }
            }
            // Auto-selects the only account, the same way a single channel is auto-selected.
            if (cbAccount.Items.Count == 1) {
                cbAccount.SelectedIndex = 0;
            }
        }

        private void CbAccount_SelectedIndexChanged(object sender, EventArgs e) {
            // A fresh instance is made before the index checks, so an early return leaves
            // insCompInfo empty and does not keep the previous account's data.
            insCompInfo = new InsCompInfo();
            int cIndex = cbChannel.SelectedIndex;
            if (cIndex < 0) {
                return;
            }
            int compIndex = cbCompany.SelectedIndex;
            if (compIndex < 0) {
                return;
            }
            int account = cbAccount.SelectedIndex;
            if (account < 0) {
                return;
            }
            // The company's icon code is stored as OriginalClientCode. The fetcher is chosen from
            // ClientCode, which comes from the account detail below.
            insCompInfo.OriginalClientCode = compList[compIndex].iconCode;

            insCompInfo.CompId = compList[compIndex].compId;
            insCompInfo.CompName = compList[compIndex].compName;
            insCompInfo.HasBkNo = compList[compIndex].hasBkNo;
            insCompInfo.HasBzNo = compList[compIndex].hasBzNo;
            insCompInfo.HasFpNo = compList[compIndex].hasFpNo;
            insCompInfo.HasYsNo = compList[compIndex].hasYsNo;
            insCompInfo.ItemMatchType = compList[compIndex].itemMatchType;

            insCompInfo.ChannelId = compList[compIndex].channelList[cIndex].channelId;
            insCompInfo.ChannelName = compList[compIndex].channelList[cIndex].channelName;

            // Login credentials and MAC address come from the selected account's detail entry.
            insCompInfo.AccountInfo = new AccountInfo() {
                UserName = detailList[account].username,
                Password = detailList[account].password,
                MacAddress = detailList[account].macAddr
            };

            insCompInfo.ClientCode = detailList[account].clientCode;

            insCompInfo.CompUrl = detailList[account].compUrls;
            // A proxy is set only when both host and port are present. For example, host "h" and
            // port "8080" give "h:8080".
            if (!string.IsNullOrEmpty(detailList[account].proxyIp) && !string.IsNullOrEmpty(detailList[account].port)) {
                insCompInfo.Proxy = detailList[account].proxyIp + ":" + detailList[account].port;
            }
            //每次切换先删除临时文件
            if (Directory.Exists(errorPath)) {
                // If the recursive delete throws, DelectDir still tries to delete the folder's
                // contents one entry at a time and swallows its own errors.
                try {
                    Directory.Delete(errorPath, true);
                } catch (Exception) {
                    DelectDir(errorPath);
                }
            }
            // Closes the previous fetcher before a new one is created, so only one session stays
            // open per form.
            if (catchPolicy != null) {
                catchPolicy.Close();
                catchPolicy = null;
            }
            // The old model is disposed and replaced with an empty one, so rows from the previous
            // account disappear.
            if (table.TableModel != null) {
                table.TableModel.Dispose();
            }
            table.TableModel = new TableModel();
            // The assignment runs right to left. cbAllSelect is unchecked first, and its handler
            // unchecks every row of the new, empty model. Then the table panel is hidden.
            plTable.Visible = cbAllSelect.Checked = false;
            // Maps the account's client code to a fetcher class. Any other code shows a message
            // and returns with catchPolicy still null, so the later actions do nothing.
            if (insCompInfo.ClientCode == "pa") {
                catchPolicy = new Pingan();
            }
            else if (insCompInfo.ClientCode == "tpy") {
                catchPolicy = new Taipingyang();
            }
            else if (insCompInfo.ClientCode == "zbtf") {
                catchPolicy = new Renbao();
            }
            else if (insCompInfo.ClientCode == "hh") {
                catchPolicy = new Huahai();
            }
            else if (insCompInfo.ClientCode == "tp") {
                catchPolicy = new Taiping();
            }
            else {
                MessageBox.Show("暂不支持, 敬请期待!");
                return;
            }
            // The overlay blocks input on the UI thread before the login thread starts.
            ShowLayer();
            Thread thread = new Thread(delegate() {
                try {
                    // ParentForm and InsCompInfo are assigned on the UI thread through a
                    // synchronous Invoke, so both are set before Login runs on this worker.
                    this.Invoke(new Action(delegate() {
                        catchPolicy.ParentForm = this;
                        catchPolicy.InsCompInfo = insCompInfo;
                    }));
                    try {
                        // A failed Login is retried once. An exception on the retry reaches the
                        // outer catch, which hides the overlay and reports the message.
                        catchPolicy.Login();
                    }
                    catch (Exception) {
                        catchPolicy.Login();
                    }
                    HideLayer();
                } catch (Exception ex) {
                    HideLayer();
                    // BeginInvoke queues the message box on the UI thread, and the worker ends
                    // without waiting for it to close.
                    this.BeginInvoke(new Action(delegate() {
                        MessageBox.Show(this, "登录异常: \r\n详情: " + ex.Message, "提示");
                    }));
                }
            });
            // A background thread does not keep the process alive if the application exits during
            // login.
            thread.IsBackground = true;
            thread.Start();
        }

        private void initComboboxOne(Dictionary<string, string> list) {
        }

        private void btQuery_Click(object sender, EventArgs e) {
            if (catchPolicy == null) {
                return;
            }
            // Setting the imported list to null before querying keeps an earlier Excel import from
            // affecting the query.
            catchPolicy.PolicyNoList = null;
            ShowLayer();
            // Clears and hides the table before the query fills it again. Unchecking cbAllSelect
            // first keeps the select-all box from carrying over to the new rows.
            plTable.Visible = cbAllSelect.Checked = false;
            if (table.TableModel != null) {
                table.TableModel.Dispose();
            }
            table.TableModel = new TableModel();
            // A new header renderer is set along with the new model.
            table.HeaderRenderer = new XPHeaderRenderer();
            Thread thread = new Thread(delegate() {
                // A query failure is shown. The table is resized and the overlay hidden either way,
                // so the form never stays locked.
                try {
                    catchPolicy.QueryPolicyList();
                } catch (Exception ex) {
                    this.Invoke(new Action(() => {
                        MessageBox.Show(this, "查询保单列表异常: " + ex.Message, "提示");
                    }));
                }
                tableSiseChange();
                HideLayer();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 初始化表
        /// </summary>
        /// <param name="list"></param>
        private void initTableData(List<PolicyItem> list) {
            // Replaces the current model with one row per PolicyItem. The cells follow the nine
            // columns defined in initTableHeader.
            if (table.TableModel != null) {
                table.TableModel.Dispose();
                table.TableModel = null;
            }
            this.table.TableModel = new TableModel();
            int index = 0;
            foreach (PolicyItem item in list) {
                // The displayed sequence number is 1-based: the first item shows 1.
                index++;
                // An unchecked checkbox cell. Its Data holds the PolicyItem itself.
                Cell tagCell = new Cell(null, false);
                tagCell.Data = item;
                Cell submitCell = new Cell("上传");
                submitCell.ForeColor = Color.SteelBlue;
                submitCell.Editable = false;
                string inType = "";
                // "0" and "1" are mapped to their display names. Any other value leaves the type
                // cell empty, and table_CellClick then sets no InsuranceType on the upload dialog.
                if (item.InsuranceType == "0") {
                    inType = "商业";
                } else if (item.InsuranceType == "1") {
                    inType = "交强";
                }
                Cell inTypeCell = new Cell(inType);
                table.TableModel.Rows.Add(new Row(new Cell[] {
                    new Cell(index),
                    tagCell,
                    new Cell(item.PolicyNo) ,
                    new Cell(item.CarNo),
                    new Cell(item.Customer) ,
                    inTypeCell,
                    new Cell(item.OperationTime),
                    submitCell,
                    new Cell("")
                }));
            }
            this.table.HeaderRenderer = new XPHeaderRenderer();
            // 21 pixels is the row height that submitdata and tableSiseChange assume in their
            // height math.
            this.table.TableModel.RowHeight = 21;
            // EndUpdate asks the table to redraw with the new rows.
            this.table.EndUpdate();
        }

        /// <summary>
        /// 初始化Th
        /// </summary>
        private void initTableHeader() {
            // Builds the nine columns in a fixed order that the handlers index by number: 0
            // sequence, 1 checkbox, 2 policy number, 3 car number, 4 insured, 5 type, 6 entry
            // date, 7 action link, 8 state.
            NumberColumn numberColumn = new NumberColumn();
            numberColumn.Alignment = ColumnAlignment.Center;
            numberColumn.Text = "序号";
            numberColumn.Width = 50;

            CheckBoxColumn checkBoxColumn = new CheckBoxColumn();
            checkBoxColumn.Alignment = ColumnAlignment.Center;
            checkBoxColumn.DrawText = false;
            checkBoxColumn.Text = "选择";
            checkBoxColumn.Width = 50;
            // The checkbox column cannot be selected, so clicking a checkbox toggles it without
            // moving the row selection.
            checkBoxColumn.Selectable = false;

            TextColumn textColumn = new TextColumn();
            textColumn.Alignment = ColumnAlignment.Center;
            textColumn.Text = "保单号";
            textColumn.Width = 150;

            TextColumn textColumn1 = new TextColumn();
            textColumn1.Alignment = ColumnAlignment.Center;
            textColumn1.Text = "车牌号";
            textColumn1.Width = 80;

            TextColumn textColumn2 = new TextColumn();
            textColumn2.Alignment = ColumnAlignment.Center;
            textColumn2.Text = "被保险人";
            textColumn2.Width = 80;

            TextColumn textColumn3 = new TextColumn();
            textColumn3.Alignment = ColumnAlignment.Center;
            textColumn3.Text = "险别";
            textColumn3.Width = 60;

            TextColumn textColumn4 = new TextColumn();
            textColumn4.Alignment = ColumnAlignment.Center;
            textColumn4.Text = "录单日期";
            textColumn4.Width = 100;

            TextColumn textColumn5 = new TextColumn();
            textColumn5.Alignment = ColumnAlignment.Center;
            textColumn5.Text = "操作";
            textColumn5.Width = 60;

            TextColumn textColumn6 = new TextColumn();
            textColumn6.Alignment = ColumnAlignment.Center;
            textColumn6.Text = "状态";
            textColumn6.Width = 100;

            // Changing the order here would break every Cells[n] and Column == n test in this
            // class.
            this.table.ColumnModel = new ColumnModel(new Column[] {
                numberColumn ,
                checkBoxColumn,
                textColumn,
                textColumn1,
                textColumn2,
                textColumn3,
                textColumn4,
                textColumn5,
                textColumn6
            });
        }

        /// <summary>
        /// 在列表内点击 上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void table_CellClick(object sender, CellMouseEventArgs e) {
            // Column 7 is the upload link and column 8 is the state cell that holds the report
            // path.
            if (e.Column == 7) {
                // For rows built by the Excel import, Tag is the row's zero-based position in the
                // imported list, which is the index QueryPolicyDetail receives.
                int index = (int)table.TableModel.Rows[e.Row].Cells[0].Tag;
                Cell stateCell = table.TableModel.Rows[e.Row].Cells[8];
                stateCell.ForeColor = Color.Black;
                SubmitWinForCatch submitWin = new SubmitWinForCatch(insCompInfo.ClientCode);
                // The type is read back from the cell text by a single character, so the two
                // display names set in initTableData map to "0" and "1".
                string type = table.TableModel.Rows[e.Row].Cells[5].Text;
                if (type.Contains("商")) {
                    submitWin.InsuranceType = "0";
                } else if (type.Contains("交")) {
                    submitWin.InsuranceType = "1";
                }
                submitWin.compInfo = insCompInfo;
                submitWin.BaoDanInfoExt = GetBaoDanInfoExt();
                submitWin.ShowDialog();
                BaoDanInfoExt extinfo;
                // If the dialog is cancelled, the method returns before the overlay is shown and
                // nothing is fetched.
                if (submitWin.DialogResult == System.Windows.Forms.DialogResult.OK) {
                    extinfo = submitWin.BaoDanInfoExt;
                }
                else {
                    return;
                }
                ShowLayer();
                Thread thread = new Thread(delegate() {
                    // From here on the state cell is updated from the worker thread. Each step
                    // sets a new status text so the row shows how far it got.
                    stateCell.Text = "正在获取数据";
                    string err = "";
                    CatchResultData data = null;
                    try {
                         data = catchPolicy.QueryPolicyDetail(index);
                    } catch (Exception ex) {
                        err = ex.Message;
                    }
                    if (data == null) {
                        stateCell.Text = "失败";
                        // SaveErrorInfo returns the report's path, which is kept in the cell's
                        // Data. A later click on column 8 reads the file back.
                        stateCell.Data = SaveErrorInfo("数据获取为空:" + err);
                        HideLayer();
                        return;
                    }
                    // The policy's real type replaces whatever the dialog set, and then the extra
                    // info is serialized for the upload.
                    extinfo.insuranceType = data.InsuranceType;
                    String json = JsonConvert.SerializeObject(extinfo);
                    stateCell.Text = "正在上传数据";
                    commonResponse rsp = null;
                    try {
                        // The save call is retried once. Only an exception on the retry is
                        // recorded in err.
                        rsp = Service.save(data.WebData, data.Html, json);
                    } catch (Exception) {
                        try {
                            rsp = Service.save(data.WebData, data.Html, json);
                        } catch (Exception ex) {
                            err = "上传异常: " + ex.Message;
                        }
                    }
                    // The report starts from the fetch or upload exception text. When the server
                    // answers with a code other than 1, its message is used instead.
                    string msg1 = err;
                    if (rsp != null) {
                        if (rsp.reposecode == 1) {
                            stateCell.Text = "成功";
                            stateCell.ForeColor = Color.Green;
                            this.Invoke(new Action(delegate() {
                                MessageBox.Show(this, rsp.message, "上传成功");
                            }));
                            // On success, Data holds the path of an earlier error report, so that
                            // file is deleted and the reference cleared.
                            if (stateCell.Data != null) {
                                File.Delete(stateCell.Data.ToString());
                            }
                            stateCell.Data = null;
                            HideLayer();
                            return;
                        }
                        else {
                            msg1 = rsp.message;
                        }
                    }
                    stateCell.Text = "失败";
                    stateCell.ForeColor = Color.Red;
                    // The failure report holds the message followed by separator blocks with the
                    // fetched HTML, the posted data and the extra-info JSON, so the report is
                    // enough to diagnose the upload later.
                    msg1 = msg1 + "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n其他信息\r\n" +
                        "====================HTML===================\r\n" + data.Html +
                        "\r\n\r\n\r\n\r\n\r\n\r\n" +
                        "====================DATA===================\r\n" + data.WebData +
                        "\r\n\r\n\r\n\r\n\r\n\r\n" +
                        "====================BaoDanInfoExt===================\r\n" + json;
                    stateCell.Data = SaveErrorInfo(msg1);
                    // BeginInvoke does not wait, so the overlay is hidden while the details dialog
                    // may still be open. btSubmit_Click uses Invoke here and waits.
                    this.BeginInvoke(new Action(delegate() {
                        MsgBox fm = new MsgBox();
                        fm.Msg = msg1;
                        fm.Remark = insCompInfo.CompName;
                        fm.ShowDialog();
                    }));
                    HideLayer();
                });
                thread.IsBackground = true;
                thread.Start();
                return;
            } else if (e.Column == 8) {
                // Data holds the path of the failure's report, which is shown here.
                object obj = table.TableModel.Rows[e.Row].Cells[8].Data;
                if (obj != null) {
                    // A path whose file has been deleted reads back as an empty string, so the
                    // dialog opens empty and does not throw.
                    string path = obj as string;
                    string str = ReadErrorInfo(path);
                    MsgBox fm = new MsgBox();
                    fm.Msg = str;
                    fm.Remark = insCompInfo.CompName;
                    fm.ShowDialog();
                }
            }
        }

        private void table1_CellMouseEnter(object sender, CellMouseEventArgs e) {
            if (e.Column == 7) {
                // The upload link turns dark red under the mouse.
                e.Cell.ForeColor = Color.DarkRed;
            }
        }

        private void table1_CellMouseLeave(object sender, CellMouseEventArgs e) {
            if (e.Column == 7) {
                // Restores the same SteelBlue that the link cell starts with.
                e.Cell.ForeColor = Color.SteelBlue;
            }
        }

        /// <summary>
        /// 上传 按保单号搜索得到的一条数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btSubmit_Click(object sender, EventArgs e) {
            // Needs a logged-in fetcher and a non-blank policy number, and checks both before it
            // opens the dialog.
            if (catchPolicy == null) {
                return;
            }
            if (tbPolicy.Text.Trim() == "") {
                MessageBox.Show(this, "请输入保单号!", "提示");
                return;
            }
            lbState.Visible = true;
            SubmitWinForCatch submitWin = new SubmitWinForCatch(insCompInfo.ClientCode);
            submitWin.compInfo = insCompInfo;
            submitWin.BaoDanInfoExt = GetBaoDanInfoExt();
            submitWin.ShowDialog();
            BaoDanInfoExt extinfo;
            if (submitWin.DialogResult == System.Windows.Forms.DialogResult.OK) {
                extinfo = submitWin.BaoDanInfoExt;
            }
            else {
                return;
            }
            lbState.Text = "正在获取数据";
            CatchResultData data = null;
            // The number is trimmed, so surrounding spaces in the text box do not reach the
            // fetcher.
            string policyNo = tbPolicy.Text.Trim();
            ShowLayer();
            // data is declared outside the thread, but only this thread reads and writes it. The
            // policy number is read here, since controls belong to the UI thread.
            Thread thread = new Thread(delegate() {
                string err = "";
                try {
                    data = catchPolicy.QueryPolicyDetailByNo(policyNo);
                } catch (Exception ex) {
                    err = ex.Message;
                }
                // A null result clears the state label and reports the error text. BeginInvoke is
                // used because the UI does not need to finish before the worker hides the overlay.
                if (data == null) {
                    this.BeginInvoke(new Action(delegate() {
                        lbState.Text = "";
                        MessageBox.Show(this, "获取数据为空:" + err, "提示");
                    }));
                    HideLayer();
                    return;
                }
                extinfo.insuranceType = data.InsuranceType;
                String json = JsonConvert.SerializeObject(extinfo);
                this.Invoke(new Action(delegate() {
                    lbState.Text = "正在上传数据";
                }));
                commonResponse rsp = null;
                try {
                    rsp = Service.save(data.WebData, data.Html, json);
                } catch (Exception) {
                    try {
                        rsp = Service.save(data.WebData, data.Html, json);
                    } catch (Exception ex) {
                        err = "上传异常: " + ex.Message;
                    }
                }
                // The label is hidden after the upload attempt, whether it succeeded or not.
                this.Invoke(new Action(delegate() {
                    lbState.Visible = false;
                }));
                // Failure text is built as in table_CellClick, but it is only shown and never
                // saved, since there is no table row to hold a report path.
                string msg1 = err;
                if (rsp != null) {
                    if (rsp.reposecode == 1) {
                        this.Invoke(new Action(delegate() {
                            MessageBox.Show(this, rsp.message, "上传成功");
                        }));
                        HideLayer();
                        return;
                    }
                    else {
                        msg1 = rsp.message;
                    }
                }
                msg1 = msg1 + "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n其他信息\r\n" +
                        "====================HTML===================\r\n" + data.Html +
                        "\r\n\r\n\r\n\r\n\r\n\r\n" +
                        "====================DATA===================\r\n" + data.WebData +
                        "\r\n\r\n\r\n\r\n\r\n\r\n" +
                        "====================BaoDanInfoExt===================\r\n" + json;
                // The dialog is shown on the UI thread, and this worker waits until the user closes
                // it. HideLayer runs only after that.
                this.Invoke(new Action(delegate() {
                    MsgBox fm = new MsgBox();
                    fm.Msg = msg1;
                    fm.Remark = insCompInfo.CompName;
                    fm.ShowDialog(this);
                }));
                HideLayer();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 共保上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbGongbaoSubmit_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // Counts checked rows and records their positions. The loop stops once a third row is
            // found, so the count shows too many without scanning the whole table.
            int cnt = 0;
            List<int> indexList = new List<int>();
            int index = 0;
            foreach (Row row in table.TableModel.Rows) {
                if (row.Cells[1].Checked) {
                    indexList.Add(index);
                    cnt++;
                    if (cnt > 2) {
                        break;
                    }
                }
                index++;
            }
            // Exactly two checked rows are needed. For example, with rows 1 and 3 checked,
            // indexList is [1, 3]. A third checked row makes cnt 3 and shows the message.
            if (cnt != 2) {
                MessageBox.Show("请选择两张保单");
                return;
            }
            // The two policies must have the same car number text in column 3.
            if (table.TableModel.Rows[indexList[0]].Cells[3].Text != table.TableModel.Rows[indexList[1]].Cells[3].Text) {
                MessageBox.Show("所选择的两张保单车牌不一致");
                return;
            }
            SubmitWinForCatch submitWin = new SubmitWinForCatch(insCompInfo.ClientCode);
            submitWin.IsGongbao = true;
            submitWin.compInfo = insCompInfo;
            submitWin.BaoDanInfoExt = GetBaoDanInfoExt();
            submitWin.ShowDialog();
            BaoDanInfoExt extinfo;
            if (submitWin.DialogResult == System.Windows.Forms.DialogResult.OK) {
                extinfo = submitWin.BaoDanInfoExt;
            }
            else {
                return;
            }
            // Unlike the other upload paths, this one fetches and uploads on the UI thread without
            // the overlay, so the form stays busy until saveMore returns.
            Cell stateCell1 = table.TableModel.Rows[indexList[0]].Cells[8];
            Cell stateCell2 = table.TableModel.Rows[indexList[1]].Cells[8];
            stateCell1.ForeColor = stateCell2.ForeColor = Color.Black;
            stateCell1.Text = stateCell2.Text = "正在获取数据";
            CatchResultData data = null;
            CatchResultData data2 = null;
            string err = "";
            try {
                // Both fetches share one try block. If the first throws, the second is never tried
                // and both rows are marked failed.
                data = catchPolicy.QueryPolicyDetail((int)table.TableModel.Rows[indexList[0]].Cells[0].Tag);
                data2 = catchPolicy.QueryPolicyDetail((int)table.TableModel.Rows[indexList[1]].Cells[0].Tag);
            } catch (Exception ex) {
                err = ex.Message;
            }
            
            if (data == null || data2 == null) {
                stateCell1.Text = "失败";
                stateCell2.Text = "失败";
                // Each row gets its own report so that clicking either state cell shows it.
                stateCell1.Data = SaveErrorInfo("获取数据为空" + err);
                stateCell2.Data = SaveErrorInfo("获取数据为空" + err);
                return;
            }
            String json = JsonConvert.SerializeObject(extinfo);
            try {
                stateCell1.Text = stateCell2.Text = "正在上传数据";
                commonResponse rsp = null;
                // The policy whose type is "0" is always passed first. For example, if data is
                // type "1" and data2 is type "0", the arguments are swapped so that data2's fields
                // lead.
                if (data.InsuranceType == "0") {
                    rsp = Service.saveMore(data.WebData, data2.WebData, data.Html, data2.Html, json);
                }
                else
                    rsp = Service.saveMore(data2.WebData, data.WebData, data2.Html, data.Html, json);
                // Any exception from saveMore or from reading its response lands in the catch
                // below, which marks both rows failed the same way.
                if (rsp.reposecode == 1) {
                    stateCell1.Text = "成功";
                    stateCell1.ForeColor = Color.Green;
                    // An earlier report for a row is deleted once that row succeeds.
                    if (stateCell1.Data != null) {
                        File.Delete(stateCell1.Data.ToString());
                        stateCell1.Data = null;
                    }
                    stateCell2.Text = "成功";
                    stateCell2.ForeColor = Color.Green;
                    if (stateCell2.Data != null) {
                        File.Delete(stateCell2.Data.ToString());
                        stateCell2.Data = null;
                    }
                    // Both rows are unchecked on success, so a later batch upload skips them.
                    table.TableModel.Rows[indexList[0]].Cells[1].Checked = false;
                    table.TableModel.Rows[indexList[1]].Cells[1].Checked = false;
                }
                else {
                    stateCell1.Text = "失败";
                    stateCell1.ForeColor = Color.Red;
                    stateCell2.Text = "失败";
                    stateCell2.ForeColor = Color.Red;
                    string str = rsp.message + "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n" +
                        "\r\n\r\n\r\n其他信息\r\n" + data.InsuranceType +
                        "====================HTML===================\r\n" + data.Html +
                        "\r\n\r\n\r\n\r\n\r\n\r\n" +
                        "====================DATA===================\r\n" + data.WebData +
                        "\r\n\r\n\r\n\r\n\r\n\r\n" + data2.InsuranceType +
                        "====================HTML===================\r\n" + data2.Html +
                        "\r\n\r\n\r\n\r\n\r\n\r\n" +
                        "====================DATA===================\r\n" + data2.WebData +
                        "====================BaoDanInfoExt===================\r\n" + json;
                    stateCell1.Data = SaveErrorInfo(str);
                    stateCell2.Data = SaveErrorInfo(str);
                }
            } catch (Exception ex) {
                stateCell1.Text = "失败";
                stateCell1.ForeColor = Color.Red;
                stateCell2.Text = "失败";
                stateCell2.ForeColor = Color.Red;
                string str = ex.Message + "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n" +
                        "\r\n\r\n\r\n其他信息\r\n" + data.InsuranceType +
                        "====================HTML===================\r\n" + data.Html +
                        "\r\n\r\n\r\n\r\n\r\n\r\n" +
                        "====================DATA===================\r\n" + data.WebData +
                        "\r\n\r\n\r\n\r\n\r\n\r\n" + data2.InsuranceType +
                        "====================HTML===================\r\n" + data2.Html +
                        "\r\n\r\n\r\n\r\n\r\n\r\n" +
                        "====================DATA===================\r\n" + data2.WebData +
                        "====================BaoDanInfoExt===================\r\n" + json;
                stateCell1.Data = SaveErrorInfo(str);
                stateCell2.Data = SaveErrorInfo(str);
            }
        }

        /// <summary>
        /// 全部上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbAllSubmit_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // When the customize info requires MustShoukuan, batch upload is refused and each
            // policy must be uploaded on its own.
            if (MyApplication.CustomizeInfo.MustShoukuan) {
                MessageBox.Show("请每张保单单独上传");
                return;
            }
            SubmitWinForCatch submitWin = new SubmitWinForCatch(insCompInfo.ClientCode);
            // IsAll tells the dialog this is a batch. If the user confirms, the dialog's extra
            // info applies to every checked row.
            submitWin.IsAll = true;
            submitWin.compInfo = insCompInfo;
            submitWin.BaoDanInfoExt = GetBaoDanInfoExt();
            submitWin.ShowDialog();
            if (submitWin.DialogResult == System.Windows.Forms.DialogResult.OK) {
                submitdata(submitWin.BaoDanInfoExt);
            }
        }

        /// <summary>
        /// flag becomes isPureData: empty for a normal batch and "1" for pure-data upload. A null
        /// extinfo does nothing.
        /// </summary>
        private void submitdata(BaoDanInfoExt extinfo, string flag="") {
            if (extinfo == null) {
                return;
            }
            extinfo.isPureData = flag;
            // The table area available for rows, in pixels, with the header and a 20-pixel margin
            // taken off. It decides when the batch must scroll.
            int plHeight = table.Height - table.HeaderHeight - 20;
            ShowLayer();
            // Scrolls to the top so that the progress scrolling below starts from a known
            // position.
            table.vScrollBar.Value = 0;
            lbProgress.Visible = true;
            Thread thread = new Thread(delegate() {
                int index = 0;
                int total = 0;
                // The first pass counts checked rows so the progress label can show a total. The
                // second pass processes them in table order.
                foreach (Row row in table.TableModel.Rows) {
                    if (row.Cells[1].Checked) {
                        total++;
                    }
                }
                foreach (Row row in table.TableModel.Rows) {
                    if (row.Cells[1].Checked) {
                        this.Invoke(new Action(delegate() {
                            // The counter and the total both count checked rows. For example, three
                            // checked out of ten reads "进度: 3/3" at the end.
                            lbProgress.Text = "进度: " + ++index + "/" + total;
                        }));
                        // The first cell's Data is treated as the 1-based row number, with 21
                        // pixels per row. For example, with plHeight 100, row 5 gives 105 > 100,
                        // so the table scrolls to 4 and keeps the current row in view.
                        if (Convert.ToInt32(row.Cells[0].Data) * 21 > plHeight) {
                            scroll(Convert.ToInt32(row.Cells[0].Data) - 1);
                        }
                        Cell stateCell = row.Cells[8];
                        // The tooltip tells the user that clicking the state cell opens the
                        // report.
                        stateCell.ToolTipText = "点击查看详情";
                        stateCell.Text = "正在获取数据";
                        stateCell.ForeColor = Color.Black;
                        string err = "";
                        CatchResultData data = null;
                        try {
                            data = catchPolicy.QueryPolicyDetail((int)(row.Cells[0].Tag));
                        } catch (Exception ex) {
                            err = ex.Message;
                        }
                        if (data == null) {
                            stateCell.Text = "失败";
                            stateCell.ForeColor = Color.Red;
                            stateCell.Data = SaveErrorInfo("获取数据为空:" + err);
                            // A failed fetch marks only this row and moves on, so one bad policy
                            // does not stop the batch.
                            continue;
                        }
                        // The same extinfo object is reused for every row, so its insuranceType is
                        // set from each fetched policy right before it is serialized.
                        extinfo.insuranceType = data.InsuranceType;
                        String jsonExtinfo = JsonConvert.SerializeObject(extinfo);
                        stateCell.Text = "正在上传数据";
                        commonResponse rsp = null;
                        try {
                            rsp = Service.save(data.WebData, data.Html, jsonExtinfo);
                        } catch (Exception) {
                            try {
                                rsp = Service.save(data.WebData, data.Html, jsonExtinfo);
                            } catch (Exception ex) {
                                err = "上传异常: " + ex.Message;
                            }
                        }
                        string msg1 = err;
                        if (rsp != null) {
                            if (rsp.reposecode == 1) {
                                stateCell.Text = "成功";
                                stateCell.ForeColor = Color.Green;
                                // Successful rows are unchecked, so running the batch again
                                // retries only the failed ones.
                                row.Cells[1].Checked = false;
                                if (stateCell.Data != null) {
                                    File.Delete(stateCell.Data.ToString());
                                    stateCell.Data = null;
                                }
                                continue;
                            }
                            else {
                                msg1 = rsp.message;
                            }
                        }
                        msg1 = msg1 + "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n其他信息\r\n" +
                                "====================HTML===================\r\n" + data.Html +
                                "\r\n\r\n\r\n\r\n\r\n\r\n" +
                                "====================DATA===================\r\n" + data.WebData +
                                "\r\n\r\n\r\n\r\n\r\n\r\n" +
                                "====================BaoDanInfoExt===================\r\n" + jsonExtinfo;
                        stateCell.Text = "失败";
                        stateCell.ForeColor = Color.Red;
                        stateCell.Data = SaveErrorInfo(msg1);
                    }
                }
                this.Invoke(new Action(delegate() {
                    lbProgress.Text = "";
                    lbProgress.Visible = false;
                }));
                // Sorting is turned on for every column once the batch ends.
                sort(true);
                HideLayer();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbAllSelect_CheckedChanged(object sender, EventArgs e) {
            // Sets every row's checkbox cell to match the box. This also runs when code changes
            // cbAllSelect.Checked, for example on account change or query.
            if (cbAllSelect.Checked) {
                foreach (Row row in table.TableModel.Rows) {
                    row.Cells[1].Checked = true;
                }
            }
            else {
                foreach (Row row in table.TableModel.Rows) {
                    row.Cells[1].Checked = false;
                }
            }
        }

        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbImport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // Import needs a logged-in fetcher, because the imported numbers are handed to it as
            // PolicyNoList.
            if (catchPolicy == null) {
                return;
            }
            openFileDialog.Title = "请选择文件";
            openFileDialog.Filter = "Excel 工作簿(*xls*)|*.xls*";
            string path;
            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                path = openFileDialog.FileName;
            } else {
                return;
            }
            IWorkbook workbook = null;
            using (FileStream file = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite)) {
                // The extension is compared in lower case. Only ".xls" is read as the old binary
                // format, and any other extension matched by the filter is read as the XML format.
                if (Path.GetExtension(path).ToLower() != ".xls") {
                    workbook = new XSSFWorkbook(file);
                } else {
                    workbook = new HSSFWorkbook(file);
                }
            }
            if (workbook == null) {
                return;
            }
            // Only the first sheet is read. The loop starts at row 1, so row 0 is treated as a
            // header.
            ISheet sheet1 = workbook.GetSheetAt(0);
            if (table.TableModel != null) {
                table.TableModel.Dispose();
                table.TableModel = null;
            }
            this.table.TableModel = new TableModel();
            List<string> list1 = new List<string>();
            // LastRowNum is the zero-based index of the last row, so the loop uses <= to include
            // it.
            for (int i = 1; i <= sheet1.LastRowNum; i++) {
                IRow icRow = sheet1.GetRow(i);
                if (icRow == null) {
                    continue;
                }
                ICell icCell = icRow.GetCell(0);
                // Rows that are missing, or whose first cell is missing or blank, are skipped
                // without taking a number.
                if (icCell == null || string.IsNullOrWhiteSpace(icCell.ToString())) {
                    continue;
                }
                string policyNo = icRow.GetCell(0).ToString();
                list1.Add(policyNo);
                // The sequence number and Tag both come from the list size, which keeps them
                // gap-free even when rows are skipped. For example, sheet rows 1 and 3 with row 2
                // blank give sequence numbers 1 and 2 with Tags 0 and 1.
                this.table.TableModel.Rows.Add(new Row( new Cell[] {
                    new Cell(list1.Count){Tag = list1.Count-1},
                    new Cell(null,false),
                    new Cell(policyNo),
                    new Cell(""),
                    new Cell(""),
                    new Cell(""),
                    new Cell(""),
                    new Cell("上传"){ForeColor = Color.SteelBlue,Editable=false},
                    new Cell("")
                }));
            }
            // An import with no policy numbers leaves the table panel hidden.
            if (list1.Count > 0) {
                plTable.Visible = true;
            }
            // The fetcher receives the same list whose positions the rows' Tags point to.
            catchPolicy.PolicyNoList = list1;
            tableSiseChange();
        }

        /// <summary>
        /// 全员 可排序 或 不可排序
        /// </summary>
        /// <param name="sortable"></param>
        private void sort(bool sortable) {
            // Sets the same Sortable flag on every column.
            foreach (Column column in table.ColumnModel.Columns) {
                column.Sortable = sortable;
            }
        }

        private void lbsubmitOnlyData_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // After confirmation, this runs the batch with fresh extra info from GetBaoDanInfoExt
            // and flag "1", without opening the upload dialog.
            DialogResult dr = MessageBox.Show("确定上传纯数据?", "提示", MessageBoxButtons.YesNo);
            if (dr != DialogResult.Yes) {
                return;
            }
            submitdata(GetBaoDanInfoExt(), "1");
        }

        protected void ShowLayer() {
            // The flag is set before the overlay appears, so a close request during the Invoke is
            // already refused.
            isLoading = true;
            Control control = this;
            int alpha = 125;
            bool showLoadingImage = true;
            // Invoke runs the block on the UI thread and waits, so this method can be called from
            // the UI thread or from a worker. The overlay is created once, docked to fill the form
            // and brought to front, then reused.
            this.Invoke(new Action(() => {
                if (m_OpaqueLayer == null) {
                    m_OpaqueLayer = new OpaqueLayer(alpha, showLoadingImage);
                    control.Controls.Add(m_OpaqueLayer);
                    m_OpaqueLayer.Dock = DockStyle.Fill;
                    m_OpaqueLayer.BringToFront();
                }
                m_OpaqueLayer.Enabled = true;
                m_OpaqueLayer.Visible = true;
            }));
        }

        protected void HideLayer() {
            // Hides and disables the overlay without disposing it, so the next ShowLayer reuses
            // it.
            isLoading = false;
            this.Invoke(new Action(() => {
                if (m_OpaqueLayer != null) {
                    m_OpaqueLayer.Enabled = false;
                    m_OpaqueLayer.Visible = false;
                }
            }));
        }

        private void CatchPolicyForm_OnFormActive() {
            if (MdiForm != null) {
                // If the MDI parent is not that main form type, the as cast gives null and the
                // next line throws.
                InsuranceBrowserLib.MainForm parent = MdiForm as InsuranceBrowserLib.MainForm;
                // The parent's toolbar is hidden and its caption set while this form is active.
                parent.SetToolBarVisible(false);
                parent.Text = "保险应用服务平台 - [抓单中心]";
            }
        }

        private void CatchPolicyForm_OnFormDeactivate() {
        }

        private void plMethodOne_Click(object sender, EventArgs e) {
            MethodOneShow();
        }
        private void plMethodTwo_Click(object sender, EventArgs e) {
            MethodTwoShow();
        }
        /// <summary>
        /// 查询方式
        /// </summary>
        private void MethodTwoShow() {
            // If the query layout is already showing, this switches to the policy-number layout.
            // Each method hands off to the other under the opposite condition, so any click on
            // either header toggles the layout without looping.
            if (lyQuery.Visible) {
                MethodOneShow();
                return;
            }
            lyPolicyNo.Visible = false;
            // Lays out the query mode top to bottom: a 50-pixel gap below the first header, then
            // the company row, the query row and the table area, each 5 pixels apart.
            plMethodTwo.Top = plMethodOne.Bottom + 50;
            lyCompany.Top = plMethodTwo.Bottom + 5;
            lyQuery.Top = lyCompany.Bottom + 5;
            lyQuery.Visible = true;
            plTable.Top = lyQuery.Bottom + 5;
            // The table is hidden on every layout switch. It shows again only when a query or
            // import fills it.
            plTable.Visible = false;
            lbShowMethodOne.Text = "点击展开";
            lbShowMethodTwo.Text = "点击收缩";
        }
        /// <summary>
        /// 保单号方式
        /// </summary>
        private void MethodOneShow() {
            // The mirror of MethodTwoShow: called while the policy-number layout is already up, it
            // switches to the query layout.
            if (!lyQuery.Visible) {
                MethodTwoShow();
                return;
            }
            lyQuery.Visible = false;
            // The company row moves up under the first header, the policy-number row sits below
            // it, and the second header moves 20 pixels under that.
            lyCompany.Top = plMethodOne.Bottom + 5;
            lyPolicyNo.Top = lyCompany.Bottom + 5;
            lyPolicyNo.Visible = true;
            plMethodTwo.Top = lyPolicyNo.Bottom + 20;
            plTable.Top = lyPolicyNo.Bottom + 5;
            plTable.Visible = false;
            lbShowMethodOne.Text = "点击收缩";
            lbShowMethodTwo.Text = "点击展开";
        }

        /// <summary>
        /// 重新设置表格高度
        /// </summary>
        private void tableSiseChange() {
            // Runs through BeginInvoke so that worker threads can call it. An empty table returns
            // early and leaves the panel hidden.
            this.BeginInvoke(new Action(delegate() {
                int cnt = table.TableModel.Rows.Count;
                if (cnt == 0) {
                    return;
                }
                table.TableModel.RowHeight = 21;
                table.EndUpdate();
                plTable.Visible = true;
                // Each row takes 21 pixels, plus 80 for the header and the links below the table.
                // The result is capped by the space left in the form. For example, 10 rows want
                // 290, and with client height 537 and the query row ending at 327 the panel gets
                // 205.
                int height = 21 * cnt + 80;
                if (lyQuery.Visible) {
                    int height2 = this.ClientSize.Height - lyQuery.Bottom - 5;
                    if (height2 > height) {
                        plTable.Height = height;
                    } else {
                        plTable.Height = height2;
                    }
                } else {
                    // In the policy-number layout the second header also needs room below, so its
                    // height and a 10-pixel gap are taken off, and the header is then moved under
                    // the table.
                    plTable.Top = lyPolicyNo.Bottom + 5;
                    int height2 = this.ClientSize.Height - lyPolicyNo.Bottom - 5 - plMethodTwo.Height - 10;
                    if (height2 > height) {
                        plTable.Height = height;
                    } else {
                        plTable.Height = height2;
                    }
                    plMethodTwo.Top = plTable.Bottom + 5;
                }

            }));
        }

        private void lbMethodOne_Click(object sender, EventArgs e) {
            MethodOneShow();
        }

        private void lbMethodTwo_Click(object sender, EventArgs e) {
            MethodTwoShow();
        }

        private void lbShowMethodOne_Click(object sender, EventArgs e) {
            MethodOneShow();
        }

        private void lbShowMethodTwo_Click(object sender, EventArgs e) {
            MethodTwoShow();
        }

        private void CatchPolicyForm_FormClosing(object sender, FormClosingEventArgs e) {
            // The form cannot be closed while an overlay operation is running.
            if (isLoading) {
                MessageBox.Show("正在执行操作, 不可关闭","提示");
                e.Cancel = true;
                return;
            }
            //关闭时删除临时文件
            if (Directory.Exists(errorPath)) {
                try {
                    Directory.Delete(errorPath, true);
                } catch (Exception) {
                    DelectDir(errorPath);
                }
            }
        }

        /// <summary>
        /// Scrolls only when the vertical bar is visible and not already at its maximum. Refresh
        /// and DoEvents force a repaint so the batch's progress shows while it runs.
        /// </summary>
        private void scroll(int value = 1) {
            this.Invoke(new Action(() => {
                if (table.vScrollBar.Visible) {
                    int scrollValue = table.vScrollBar.Value;
                    int maxValue = table.vScrollBar.Maximum;
                    if (scrollValue < maxValue) {
                        table.vScrollBar.Value = value;
                    }
                }
                table.Refresh();//更新当前窗体
                Application.DoEvents();
            }));
        }

        private void btnSubmitApplyPolicy_Click(object sender, EventArgs e) {
            if (catchPolicy == null) {
                return;
            }
            // The overlay is shown from inside the worker, because ShowLayer marshals through
            // Invoke itself.
            Thread thread = new Thread(delegate() {
                int count = 0;
                int sucCount = 0;
                ShowLayer();
                try {
                    // If the query throws, count stays 0 and the user also sees the "none found"
                    // message.
                    count = catchPolicy.QueryApplyPolicy();
                } catch (Exception ex) {
                    this.Invoke(new Action(() => {
                        MessageBox.Show(this, "获取投保单列表异常: " + ex.Message, "提示");
                    }));
                }
                if (count == 0) {
                    this.Invoke(new Action(delegate() {
                        MessageBox.Show(this, "未查询到投保单", "提示");
                    }));
                    HideLayer();
                    return;
                }
                // The extra info is serialized once and sent unchanged with every apply policy,
                // without setting insuranceType.
                String json = JsonConvert.SerializeObject(GetBaoDanInfoExt());
                for (int i = 0; i < count; i++) {
                    // Invoke waits, so the label shows the current i. For example, the third of
                    // five shows "3/5".
                    this.Invoke(new Action(delegate() {
                        lbApplySate.Text = (i + 1) + "/" + count;
                    }));
                    CatchResultData data = null;
                    try {
                        data = catchPolicy.SubmitApplyPolicy(i);
                    } catch (Exception ex) {
                        // Reports from this path go to the Apply subfolder and are named by the
                        // caller, here the failing index.
                        SaveErrorInfo("获取投保单明细异常" + i, ex.Message);
                        continue;
                    }
                    commonResponse rsp = null;
                    try {
                        rsp = Service.saveVehicle(data.WebData, data.Html, json);
                    } catch (Exception) {
                        try {
                            rsp = Service.saveVehicle(data.WebData, data.Html, json);
                        } catch (Exception ex) {
                            // After a second failed save, the report is named from data.Remarks
                            // and the loop goes on to the next policy.
                            SaveErrorInfo(data.Remarks,
                                ex.Message + "\r\n\r\n" +
                                "====HTML===" + "\r\n\r\n" + data.Html + "\r\n\r\n" +
                                "====DATA===" + "\r\n\r\n" + data.WebData + "\r\n\r\n" +
                                "====EXT===" + "\r\n\r\n" + json);
                            continue;
                        }
                    }
                    // Only a response code of 1 counts as success. Any other code writes a report
                    // the same way.
                    if (rsp.reposecode == 1) {
                        sucCount++;
                    } else {
                        SaveErrorInfo(data.Remarks,
                                rsp.message + "\r\n\r\n" +
                                "====HTML===" + "\r\n\r\n" + data.Html + "\r\n\r\n" +
                                "====DATA===" + "\r\n\r\n" + data.WebData + "\r\n\r\n" +
                                "====EXT===" + "\r\n\r\n" + json);
                    }
                }
                this.Invoke(new Action(delegate() {
                    MessageBox.Show(this,
                        "一共 " + count + " 张投保单, 上传成功: " + sucCount + " 张, 失败: " + (count - sucCount) + " 张",
                        "提示");
                    // Opening the report folder is offered only when at least one upload failed.
                    if (count != sucCount) {
                        DialogResult dr = MessageBox.Show(this, "是否导出错误数据?", "提示", MessageBoxButtons.YesNo);
                        if (dr == DialogResult.Yes) {
                            // Explorer is opened on the Apply folder, which holds only the reports
                            // from this apply-policy upload path. Mono reads a backslash in the
                            // arguments as an escape, so the folder goes with this system's separator.
                            string path = errorPath + "\\Apply\\";
                            System.Diagnostics.Process.Start("explorer.exe", path.Replace('\\', Path.DirectorySeparatorChar));
                        }
                    }
                }));
                this.Invoke(new Action(delegate() {
                    lbApplySate.Text = "";
                }));
                HideLayer();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// CarNo, Customer, OperateTime and PolicyNo are public copies of the query and policy text
        /// boxes, kept trimmed by the TextChanged handlers below. Any code holding the form can
        /// read them without touching the controls.
        /// </summary>
        string _CarNo = "";
        public string CarNo {
            get { return _CarNo; }
            set { _CarNo = value; }
        }

        string _Customer = "";
        public string Customer {
            get { return _Customer; }
            set { _Customer = value; }
        }

        string _OperateTime = "";
        public string OperateTime {
            get { return _OperateTime; }
            set { _OperateTime = value; }
        }

        string _PolicyNo = "";
        public string PolicyNo {
            get { return _PolicyNo; }
            set { _PolicyNo = value; }
        }

        private void tbCarNo_TextChanged(object sender, EventArgs e) {
            // Trimmed on each change, so the property never holds leading or trailing spaces.
            _CarNo = tbCarNo.Text.Trim();
        }

        private void tbCustomer_TextChanged(object sender, EventArgs e) {
            _Customer = tbCustomer.Text.Trim();
        }

        private void tbDatetime_TextChanged(object sender, EventArgs e) {
            _OperateTime = tbDatetime.Text.Trim();
        }

        private void tbPolicy_TextChanged(object sender, EventArgs e) {
            _PolicyNo = tbPolicy.Text.Trim();
        }
        /// <summary>
        /// Writes one report into errorPath and returns its full path. The folder is created on
        /// first use, and the file name is a 16-digit timestamp from the year down to hundredths of
        /// a second, so reports sort by time.
        /// </summary>
        private string SaveErrorInfo(string str) {
            string path = errorPath;
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
            path = path + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssff") + ".txt";
            // FileMode.Create overwrites a file that already has the same name.
            using (FileStream fs = new FileStream(path, FileMode.Create)) {
                StreamWriter sw = new StreamWriter(fs);
                sw.Write(str);
                // Closing the writer flushes the text before the using block closes the stream.
                sw.Close();
                sw.Dispose();
            }
            return path;
        }

        /// <summary>
        /// Writes a report into the Apply subfolder under the caller's name. Unlike the
        /// single-argument overload, it returns nothing, because these reports belong to no table
        /// row.
        /// </summary>
        private void SaveErrorInfo(string fileName, string str) {
            string path = errorPath + "\\Apply\\";
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
            path = path + fileName + ".txt";
            using (FileStream fs = new FileStream(path, FileMode.Create)) {
                StreamWriter sw = new StreamWriter(fs);
                sw.Write(str);
                sw.Close();
                sw.Dispose();
            }
        }

        private string ReadErrorInfo(string path) {
            string str = "";
            // A missing file gives an empty string, not an exception.
            if (File.Exists(path)) {
                str = File.ReadAllText(path);
            }
            return str;
        }

        /// <summary>
        /// Builds the extra info sent with every upload from three sources: the customize info for
        /// the company code, the logged-in user for the user, department, qdy and ddy fields, and
        /// insCompInfo for the insurer and channel.
        /// </summary>
        public BaoDanInfoExt GetBaoDanInfoExt() {
            BaoDanInfoExt extinfo = new BaoDanInfoExt();

            Customize cus = MyApplication.CustomizeInfo;
            extinfo.compCode = cus.CompCode;

            ManInfo man = MyApplication.UserInfo;
            extinfo.userId = man.manId;
            extinfo.userName = man.name;
            extinfo.deptId = man.deptId;
            // Both the qdy and ddy fields get the current user's id as a string and the user's
            // name.
            extinfo.qdyId = man.manId.ToString();
            extinfo.qdyName = man.name;
            extinfo.ddyId = man.manId.ToString();
            extinfo.ddyName = man.name;

            extinfo.companyName = insCompInfo.CompName;
            extinfo.companyId = insCompInfo.CompId;
            extinfo.clientCode = insCompInfo.ClientCode;
            extinfo.channelId = insCompInfo.ChannelId;
            extinfo.channelName = insCompInfo.ChannelName;
            // The client code "lpa" is sent as "pa".
            if (extinfo.clientCode == "lpa") {
                extinfo.clientCode = "pa";
            }
            // The other fields start at fixed defaults here: "0" for onInsuranceNo and empty
            // strings for the rest.
            extinfo.onInsuranceNo = "0";
            extinfo.printNo = "";
            extinfo.fpNo = "";
            extinfo.standNo = "";
            extinfo.dealer = "";

            return extinfo;
        }

        /// <summary>
        /// Deletes every file and subfolder inside srcPath but keeps srcPath itself. Any exception
        /// ends the loop silently, so entries after a failing one can remain.
        /// </summary>
        public static void DelectDir(string srcPath) {
            try {
                DirectoryInfo dir = new DirectoryInfo(srcPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //返回目录中所有文件和子目录
                foreach (FileSystemInfo i in fileinfo) {
                    if (i is DirectoryInfo)            //判断是否文件夹
                    {
                        DirectoryInfo subdir = new DirectoryInfo(i.FullName);
                        // Each subfolder is deleted recursively, together with everything in it.
                        subdir.Delete(true);          //删除子目录和文件
                    } else {
                        File.Delete(i.FullName);      //删除指定文件
                    }
                }
            } catch (Exception) {

            }
        }
    }
}
