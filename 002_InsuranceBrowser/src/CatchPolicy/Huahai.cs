/*
 * 华海车险系统 (client code "hh"): 服务端渲染的 HTML 页面, 会话靠 Cookie (如 JSESSIONID).
 * 地址都在账号 CompUrl 的 scheme://host:port 之下, 前缀 /hhcar. 页面为 UTF-8, 表单为 application/x-www-form-urlencoded.
 *
 * GET  /hhcar/login.jsp   登录页: <form action="/hhcar/j_security_check" method="post"> 内有
 *                         <input type="hidden" name="token" value="...">, <input name="j_username">, <input type="password" name="j_password">;
 *                         口令错时页内另有 <div class="error" id="errorMsg">用户名或密码错误</div>
 * POST /hhcar/j_security_check  表单 j_username, j_password (明文), token (取自登录页)
 *     成功: 302 到 /hhcar/main.do (或直接返回任一不含登录表单的页面)
 *     失败: 200 返回登录页, 带 errorMsg 提示 (客户端把它显示给用户)
 * POST /hhcar/policy/list.do    表单 licenseNo, insuredName, issueDate (yyyy-MM-dd, 出单日期), pageNo (从 1 起); 空值表示不过滤
 *     HTML: <table id="policyList"> 的每个数据行 <tr><td>保单号</td><td>车牌号</td><td>被保险人</td><td>险种</td><td>出单日期</td></tr>
 *           (表头用 <th>; 险种文字为 "商业险" 或 "交强险"; 无数据时没有 5 列的数据行),
 *           以及分页 <div class="pager">共 N 条 第 x/y 页</div>; 客户端逐页请求直到 x = y
 * GET  /hhcar/policy/view.do?policyNo=...     保单主页 (HTML), 含 <span id="riskName">商业险|交强险</span>;
 *                                             保单不存在时页内为 <div class="error" id="errorMsg">保单不存在</div>
 * GET  /hhcar/policy/vehicle.do?policyNo=...  车辆信息页 (HTML)
 * GET  /hhcar/policy/kinds.do?policyNo=...    险别页 (HTML)
 * GET  /hhcar/policy/fee.do?policyNo=...      保费页 (HTML)
 *     WebData = {"policyNo", "view", "vehicle", "kinds", "fee"} (各页 HTML 字符串), Html = view 页
 * POST /hhcar/proposal/list.do  表单 inputDate (yyyy-MM-dd, 录入日期), pageNo
 *     HTML 同保单列表, 表格为 <table id="proposalList">, 第一列为投保单号, 第五列为录入日期
 * GET  /hhcar/proposal/view.do?proposalNo=... 投保单页 (HTML), 含 <span id="riskName">
 *     WebData = {"proposalNo", "view"}, Html = view 页, Remarks = 投保单号
 *
 * 未登录或会话过期: 任何 .do 返回登录页 (直接返回, 或 302 到 /hhcar/login.jsp), 以页内有 name="j_password" 识别,
 * 这时重新登录一次再重试该请求. 非 2xx 的应答按异常处理.
 */
using HtmlAgilityPack;
using InsuranceHelper.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace InsuranceBrowser.CatchPolicy
{
    /// <summary>
    /// 华海车险系统抓单
    /// </summary>
    public class Huahai : ICatchPolicy
    {
        /// <summary>
        /// Scheme, host and port of the account's CompUrl, with no trailing slash; every request
        /// path is appended to it.
        /// </summary>
        private string baseUrl = "";
        private InsCompInfo insCompInfo;
        private CatchPolicyForm parentForm;
        /// <summary>
        /// Policy numbers in list order. QueryPolicyDetail's index refers to this list, and
        /// queryPolicy replaces it on each query.
        /// </summary>
        private List<string> policyNoList;
        /// <summary>
        /// 列表中保单号对应的险别 ("0" 商业, "1" 交强)
        /// </summary>
        private Dictionary<string, string> policyTypeList = new Dictionary<string, string>();
        /// <summary>
        /// Proposal rows from the last QueryApplyPolicy; SubmitApplyPolicy indexes into it.
        /// </summary>
        private List<PolicyItem> applyPolicyList;
        private HttpClient httpClient;
        /// <summary>
        /// Original texts of the date label and the seventh table column, put back by Close.
        /// </summary>
        private string oldLabelText;
        private string oldColumnText;

        InsCompInfo ICatchPolicy.InsCompInfo
        {
            get
            {
                return insCompInfo;
            }

            set
            {
                insCompInfo = value;
                string url = insCompInfo.CompUrl ?? "";
                if (!url.Contains("://"))
                {
                    url = "http://" + url;
                }

                Uri uri = new Uri(url);
                baseUrl = uri.GetLeftPart(UriPartial.Authority);
                initHttpClient();
            }
        }

        CatchPolicyForm ICatchPolicy.ParentForm
        {
            set
            {
                // Relabels the date filter and column 6 to the issue date this system filters on,
                // saving the old texts first so Close can restore them.
                parentForm = value;
                oldLabelText = parentForm.lbDatetime.Text;
                oldColumnText = parentForm.table.ColumnModel.Columns[6].Text;
                parentForm.lbDatetime.Text = "出单日期";
                parentForm.table.ColumnModel.Columns[6].Text = "出单日期";
            }
        }

        List<string> ICatchPolicy.PolicyNoList
        {
            set
            {
                policyNoList = value;
            }
        }

        /// <summary>
        /// Both settings are static on ServicePointManager, so they affect other connections in the
        /// process as well as this class's. TLS 1.0 to 1.2 are enabled, and the callback accepts a
        /// server certificate only when there are no SSL policy errors.
        /// </summary>
        public Huahai()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
        }

        /// <summary>
        /// Disposes any previous client first, so each account gets a fresh cookie container; those
        /// cookies carry the session from login to later requests. Redirects are followed
        /// automatically, so a 302 to the login page arrives as the login page's HTML.
        /// </summary>
        private void initHttpClient()
        {
            if (httpClient != null)
            {
                httpClient.Dispose();
                httpClient = null;
            }

            HttpClientHandler handler = new HttpClientHandler() { CookieContainer = new CookieContainer(), UseCookies = true, AllowAutoRedirect = true };
            // A non-empty Proxy on the account routes every request through it.
            if (!string.IsNullOrEmpty(insCompInfo.Proxy))
            {
                handler.Proxy = new WebProxy(insCompInfo.Proxy);
                handler.UseProxy = true;
            }

            httpClient = new HttpClient(handler);
            // A response larger than 1,024,000 bytes makes the request fail with an exception.
            httpClient.MaxResponseContentBufferSize = 1024000;
            httpClient.DefaultRequestHeaders.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; WOW64; Trident/4.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E)");
            httpClient.DefaultRequestHeaders.Connection.Add("keep-alive");
            httpClient.Timeout = TimeSpan.FromSeconds(60);
        }

        #region 登录

        /// <summary>
        /// Gets a fresh token from the login page and posts the stored username and password with
        /// it; null credentials are sent as empty strings. Success is judged by whether the reply
        /// is still a login form. If it is, the page's error text, or a generic failure text, is
        /// shown on the form's thread.
        /// </summary>
        private bool login()
        {
            string token = getToken();
            if (token == null)
            {
                return false;
            }

            var content = new FormUrlEncodedContent(new Dictionary<string, string>()
            {
                {"j_username", insCompInfo.AccountInfo.UserName ?? ""},
                {"j_password", insCompInfo.AccountInfo.Password ?? ""},
                {"token", token},
            });

            // readPage throws on a non-2xx status, so an HTTP error during login reaches the
            // caller as an exception, not as false.
            string html = readPage(httpClient.PostAsync(baseUrl + "/hhcar/j_security_check", content).Result);
            if (isLoginPage(html))
            {
                string message = getElementText(html, "errorMsg");
                parentForm.Invoke(new Action(() =>
                {
                    MessageBox.Show(parentForm, string.IsNullOrEmpty(message) ? "登录失败" : message, "提示");
                }));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 打开登录页取 token; 连不上时提示并返回 null
        /// </summary>
        private string getToken()
        {
            string html = "";
            try
            {
                // Only AggregateException, the wrapper .Result puts around a failed request, is
                // handled here, and the HTTP status is not checked. A page without a token input
                // yields "" instead of null, so login still goes ahead without a token.
                html = httpClient.GetAsync(baseUrl + "/hhcar/login.jsp").Result.Content.ReadAsStringAsync().Result;
            }
            catch (AggregateException)
            {
                if (!string.IsNullOrEmpty(insCompInfo.Proxy))
                {
                    showMessage("连接失败, 联系管理员请检查VPN代理");
                }
                else
                {
                    showMessage("请检查华海车险系统是否正常连接");
                }

                return null;
            }

            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(html);
            var node = doc.DocumentNode.SelectSingleNode("//input[@name='token']");
            return node == null ? "" : node.GetAttributeValue("value", "");
        }

        /// <summary>
        /// Detection is by text: any page that names a j_password field, with double, single or no
        /// quotes, counts as the login page, including one reached by redirect.
        /// </summary>
        private static bool isLoginPage(string html)
        {
            return html.Contains("name=\"j_password\"") || html.Contains("name='j_password'") || html.Contains("name=j_password");
        }

        /// <summary>
        /// 页面中该 id 元素的文字 (如 "errorMsg" 提示, "riskName" 险种), 没有时为 ""
        /// </summary>
        private static string getElementText(string html, string id)
        {
            // DeEntitize turns HTML entities back into characters before the text is trimmed.
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(html);
            var node = doc.GetElementbyId(id);
            return node == null ? "" : HtmlEntity.DeEntitize(node.InnerText).Trim();
        }

        #endregion

        #region 请求

        /// <summary>
        /// Reads the body, then throws for any non-2xx status with the code and reason phrase, for
        /// example "HTTP 500 Internal Server Error".
        /// </summary>
        private static string readPage(HttpResponseMessage response)
        {
            string html = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("华海系统返回 HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase);
            }

            return html;
        }

        /// <summary>
        /// 取页面; 返回登录页时重新登录并重试一次. 重新登录失败返回 null
        /// </summary>
        private string requestPage(Func<HttpResponseMessage> call)
        {
            // call is a factory so the request can be built and sent a second time. After a failed
            // re-login, or a retry that again returns the login page, the result is null instead
            // of an exception.
            string html = readPage(call());
            if (isLoginPage(html))
            {
                if (!login())
                {
                    return null;
                }

                html = readPage(call());
                if (isLoginPage(html))
                {
                    return null;
                }
            }

            return html;
        }

        private string getPage(string pathAndQuery)
        {
            return requestPage(() => httpClient.GetAsync(baseUrl + pathAndQuery).Result);
        }

        private string postPage(string path, Dictionary<string, string> form)
        {
            // 每次发送新建表单内容, 重试时旧内容已被释放
            return requestPage(() => httpClient.PostAsync(baseUrl + path, new FormUrlEncodedContent(form)).Result);
        }

        /// <summary>
        /// 明细页面; 未登录或页面报错时抛出异常
        /// </summary>
        private string getDetailPage(string pathAndQuery)
        {
            // Turns a null from getPage into an exception, as well as any page carrying an
            // errorMsg element, such as a policy that does not exist.
            string html = getPage(pathAndQuery);
            if (html == null)
            {
                throw new Exception("华海系统登录已失效, 重新登录失败");
            }

            string error = getElementText(html, "errorMsg");
            if (!string.IsNullOrEmpty(error))
            {
                throw new Exception(error);
            }

            return html;
        }

        #endregion

        #region 列表

        /// <summary>
        /// 逐页查询列表, 每个数据行 (5 列文字) 交给 onRow
        /// </summary>
        private void queryList(string path, string tableId, Dictionary<string, string> form, Action<string[]> onRow)
        {
            // Posts the same form once per page with pageNo set. Only rows with at least five td
            // cells and a non-empty first cell are kept; header rows use th and are skipped by the
            // tr[td] filter. The page count is read from the pager on page 1 only, and one page is
            // assumed when there is no pager. A page with no data rows, or a failed re-login, ends
            // the loop early. Example: "共 320 条 第 1/7 页" shows the waiting hint (320 > 150) and
            // requests pages 1 to 7.
            int pageNo = 1;
            int totalPages = 1;
            do
            {
                // The form is changed in place, so the caller's dictionary ends up holding the
                // last pageNo.
                form["pageNo"] = pageNo.ToString();
                string html = postPage(path, form);
                if (html == null)
                {
                    return;
                }

                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(html);
                var rows = doc.DocumentNode.SelectNodes("//table[@id='" + tableId + "']//tr[td]");
                List<string[]> list = new List<string[]>();
                if (rows != null)
                {
                    foreach (var row in rows)
                    {
                        string[] cells = row.SelectNodes("td").Select(td => HtmlEntity.DeEntitize(td.InnerText).Trim()).ToArray();
                        if (cells.Length >= 5 && cells[0] != "")
                        {
                            list.Add(cells);
                        }
                    }
                }

                if (list.Count == 0)
                {
                    return;
                }

                // 分页: 共 N 条 第 x/y 页
                Match m = Regex.Match(HtmlEntity.DeEntitize(doc.DocumentNode.InnerText), @"共\s*(\d+)\s*条\s*第\s*(\d+)\s*/\s*(\d+)\s*页");
                if (pageNo == 1)
                {
                    // Without a pager match, the first page's row count stands in for the total.
                    int total = m.Success ? int.Parse(m.Groups[1].Value) : list.Count;
                    if (total > 150)
                    {
                        showMessage("当前保单数较多, 请耐心等待!");
                    }

                    totalPages = m.Success ? int.Parse(m.Groups[3].Value) : 1;
                }

                foreach (string[] cells in list)
                {
                    onRow(cells);
                }

                pageNo++;
            }
            while (pageNo <= totalPages);
        }

        private void queryPolicy()
        {
            // Resets both the number list and the type map. Empty filter values are sent as "",
            // which the server treats as no filter.
            policyNoList = new List<string>();
            policyTypeList = new Dictionary<string, string>();
            var form = new Dictionary<string, string>()
            {
                {"licenseNo", parentForm.CarNo ?? ""},
                {"insuredName", parentForm.Customer ?? ""},
                {"issueDate", parentForm.OperateTime ?? ""},
            };
            queryList("/hhcar/policy/list.do", "policyList", form, cells =>
            {
                string policyNo = cells[0];
                string customer = cells[2];
                string carNO = cells[1];
                string time = cells[4];
                // riskType gives "0", "1" or "-1", and anything unmatched is shown as unknown.
                string typeNo = riskType(cells[3]);
                string type = typeNo == "0" ? "商业" : (typeNo == "1" ? "交强" : "未知");
                policyTypeList[policyNo] = typeNo;
                policyNoList.Add(policyNo);
                // BeginInvoke queues the row without waiting. Each row's number comes from the
                // table's row count when it runs on the UI thread, and the first cell's Tag holds
                // that number minus one.
                parentForm.BeginInvoke(new Action(() =>
                {
                    int i = parentForm.table.TableModel.Rows.Count + 1;

                    parentForm.table.TableModel.Rows.Add(
                    new XPTable.Models.Row(new XPTable.Models.Cell[]{
                    new XPTable.Models.Cell(i){ Tag = i - 1 },
                    new XPTable.Models.Cell((string)null, false),
                    new XPTable.Models.Cell(policyNo),
                    new XPTable.Models.Cell(carNO),
                    new XPTable.Models.Cell(customer),
                    new XPTable.Models.Cell(type),
                    new XPTable.Models.Cell(time),
                    new XPTable.Models.Cell("上传"){ ForeColor = Color.SteelBlue, Editable = false},
                    new XPTable.Models.Cell(""),
                    }));
                }));
            });
        }

        private void queryApplyPolicyNo()
        {
            // Proposals are filtered only by input date. Each row is mapped by column position
            // into applyPolicyList, which QueryApplyPolicy must create first.
            var form = new Dictionary<string, string>()
            {
                {"inputDate", parentForm.OperateTime ?? ""},
            };
            queryList("/hhcar/proposal/list.do", "proposalList", form, cells =>
            {
                applyPolicyList.Add(new PolicyItem()
                {
                    AppPolicyNo = cells[0],
                    CarNo = cells[1],
                    Customer = cells[2],
                    InsuranceType = riskType(cells[3]),
                    OperationTime = cells[4],
                });
            });
        }

        #endregion

        #region 明细

        private CatchResultData queryDetail(int id)
        {
            // Valid ids run from 0 to Count−1. An id out of range, or a detail request made before
            // any list query, throws with the one-based position, so id 4 reports the 5th policy.
            if (policyNoList == null || id < 0 || id >= policyNoList.Count)
            {
                throw new Exception("保单列表中没有第 " + (id + 1) + " 张保单");
            }

            return queryPolicyDetailByNo(policyNoList[id]);
        }

        /// <summary>
        /// Fetches the four detail pages one after another, so any failing page aborts the whole
        /// result. The type comes from the view page's riskName. When that is missing or not
        /// recognized, it comes from the type recorded during the list query, and it stays "-1" for
        /// a number that was never listed. WebData is the compact JSON of the pages, and Html is
        /// the view page.
        /// </summary>
        private CatchResultData queryPolicyDetailByNo(string policyNo)
        {
            string query = "?policyNo=" + Uri.EscapeDataString(policyNo);
            string view = getDetailPage("/hhcar/policy/view.do" + query);
            JObject result = new JObject();
            result["policyNo"] = policyNo;
            result["view"] = view;
            result["vehicle"] = getDetailPage("/hhcar/policy/vehicle.do" + query);
            result["kinds"] = getDetailPage("/hhcar/policy/kinds.do" + query);
            result["fee"] = getDetailPage("/hhcar/policy/fee.do" + query);

            string typeNo = riskType(getElementText(view, "riskName"));
            if (typeNo == "-1" && policyTypeList.ContainsKey(policyNo))
            {
                typeNo = policyTypeList[policyNo];
            }

            CatchResultData resultData = new CatchResultData();
            resultData.WebData = result.ToString(Formatting.None);
            resultData.Html = view;
            resultData.InsuranceType = typeNo;
            return resultData;
        }

        private CatchResultData queryApplyPolicyDetail(int id)
        {
            // id indexes applyPolicyList directly, so an id out of range throws
            // ArgumentOutOfRangeException. Only the view page is fetched. The list's type fills in
            // when riskName cannot be read, and the proposal number goes into Remarks.
            PolicyItem item = applyPolicyList[id];
            string view = getDetailPage("/hhcar/proposal/view.do?proposalNo=" + Uri.EscapeDataString(item.AppPolicyNo));
            JObject result = new JObject();
            result["proposalNo"] = item.AppPolicyNo;
            result["view"] = view;

            string typeNo = riskType(getElementText(view, "riskName"));
            CatchResultData resultData = new CatchResultData();
            resultData.WebData = result.ToString(Formatting.None);
            resultData.Html = view;
            resultData.InsuranceType = typeNo == "-1" ? item.InsuranceType : typeNo;
            resultData.Remarks = item.AppPolicyNo;
            return resultData;
        }

        #endregion

        #region 工具

        /// <summary>
        /// 险种文字: 含 "交强" → "1", 含 "商业" → "0", 其他 "-1"
        /// </summary>
        private static string riskType(string riskName)
        {
            // 交强 is checked before 商业, so text that contains both maps to "1".
            if (string.IsNullOrEmpty(riskName))
            {
                return "-1";
            }
            else if (riskName.Contains("交强"))
            {
                return "1";
            }
            else if (riskName.Contains("商业"))
            {
                return "0";
            }

            return "-1";
        }

        private void showMessage(string message)
        {
            // Invoke runs the box on the form's thread and blocks the calling thread until the
            // user closes it.
            parentForm.Invoke(new Action(() =>
            {
                MessageBox.Show(parentForm, message, "提示");
            }));
        }

        private bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        #endregion

        void ICatchPolicy.Close()
        {
            // Disposing the client ends this instance's session cookies. The texts are restored
            // only when ParentForm was set, which a non-null oldLabelText shows.
            if (httpClient != null)
            {
                httpClient.Dispose();
                httpClient = null;
            }

            if (parentForm != null && oldLabelText != null)
            {
                parentForm.lbDatetime.Text = oldLabelText;
                parentForm.table.ColumnModel.Columns[6].Text = oldColumnText;
            }
        }

        bool ICatchPolicy.Login()
        {
            return login();
        }

        CatchResultData ICatchPolicy.QueryPolicyDetail(int id)
        {
            return queryDetail(id);
        }

        CatchResultData ICatchPolicy.QueryPolicyDetailByNo(string policyNo)
        {
            return queryPolicyDetailByNo(policyNo);
        }

        void ICatchPolicy.QueryPolicyList()
        {
            queryPolicy();
        }

        CatchResultData ICatchPolicy.SubmitApplyPolicy(int id)
        {
            return queryApplyPolicyDetail(id);
        }

        int ICatchPolicy.QueryApplyPolicy()
        {
            // A fresh list is created before the query, so the count covers this query alone; it
            // is 0 when there are no rows or re-login fails.
            applyPolicyList = new List<PolicyItem>();
            queryApplyPolicyNo();
            return applyPolicyList.Count;
        }
    }
}
