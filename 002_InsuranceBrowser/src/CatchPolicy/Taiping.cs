/*
 * 太平车险系统 (client code "tp"): 令牌式 JSON 接口, 不用 Cookie.
 * 地址都在账号 CompUrl 的 scheme://host:port 之下, 前缀 /tpcar/api. 应答都是 UTF-8 JSON,
 * 都带整数 "code" (0 为成功) 和出错时的 "msg".
 *
 * POST /tpcar/api/login   表单 (application/x-www-form-urlencoded) username, password = 口令 UTF-8 字节的 MD5, 32 位小写十六进制
 *     成功 {"code":0,"token":"..."}; 口令错 {"code":1001,"msg":"用户名或密码错误"}; 其他非 0 同样把 msg 提示给用户
 * 之后的每个请求都带请求头 "X-Token: <token>".
 * GET  /tpcar/api/policies?plate=&insured=&date=&page=   date 为签单日期 yyyy-MM-dd, page 从 1 起, 空值表示不过滤, 每页条数由服务端定
 *     {"code":0,"pages":n,"page":k,"total":t,
 *      "items":[{"policyNo","plate","insured","kind":"SY" 商业 | "BZ" 交强,"signDate":"yyyy-MM-dd"}]}
 *     客户端逐页请求直到 page = pages
 * GET  /tpcar/api/policy/{policyNo}         {"code":0,"data":{保单, 含 "policyNo", "kind", 车辆, 关系人, 保费}}
 * GET  /tpcar/api/policy/{policyNo}/items   {"code":0,"data":[险别]}
 *     保单不存在 {"code":404,"msg":"保单不存在"}
 *     WebData = {"policyNo", "policy", "items"} (各为对应应答的 data), Html = ""
 * GET  /tpcar/api/proposals?date=&page=     date 为投保日期; 应答同保单列表, items 项为 {"proposalNo","plate","insured","kind","inputDate"}
 * GET  /tpcar/api/proposal/{proposalNo}     {"code":0,"data":{投保单, 含 "kind"}}
 *     WebData = {"proposalNo", "proposal"}, Html = "", Remarks = 投保单号
 *
 * 令牌失效或缺少令牌: 任何接口应答 {"code":401,"msg":"token失效"} (HTTP 401 也按此处理),
 * 这时重新登录取新令牌再重试该请求一次.
 */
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
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace InsuranceBrowser.CatchPolicy
{
    /// <summary>
    /// 太平车险系统抓单
    /// </summary>
    public class Taiping : ICatchPolicy
    {
        /// <summary>
        /// Both codes are integer values of the reply's "code". 401 is also the code that parse
        /// builds for an HTTP 401 status, so request treats an expired token the same way in either
        /// form.
        /// </summary>
        private const int SuccessCode = 0;
        private const int NotLoginCode = 401;
        /// <summary>
        /// Holds the scheme, host and port of CompUrl followed by "/tpcar/api", and every request
        /// path is appended to it. It stays empty until InsCompInfo is assigned, so that assignment
        /// must come before Login or any query.
        /// </summary>
        private string apiUrl = "";
        /// <summary>
        /// An empty token means "not logged in". In that case request skips the first send and logs
        /// in straight away. It is cleared by initHttpClient, by login before each attempt, and by
        /// Close.
        /// </summary>
        private string token = "";
        private InsCompInfo insCompInfo;
        private CatchPolicyForm parentForm;
        /// <summary>
        /// QueryPolicyDetail(id) looks up entry id here. queryPolicy replaces the list with the
        /// numbers it finds, and the PolicyNoList setter replaces it with an imported list.
        /// </summary>
        private List<string> policyNoList;
        /// <summary>
        /// 列表中保单号对应的险别 ("0" 商业, "1" 交强)
        /// </summary>
        private Dictionary<string, string> policyTypeList = new Dictionary<string, string>();
        /// <summary>
        /// Built fresh by QueryApplyPolicy. SubmitApplyPolicy indexes into it, so it can only be
        /// used after a proposal query.
        /// </summary>
        private List<PolicyItem> applyPolicyList;
        private HttpClient httpClient;
        /// <summary>
        /// Caption texts saved by the ParentForm setter before they are overwritten. Close puts
        /// them back.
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
                apiUrl = uri.GetLeftPart(UriPartial.Authority) + "/tpcar/api";
                // Every assignment builds a new client, so a changed account or proxy starts
                // without the old token or cookies.
                initHttpClient();
            }
        }

        CatchPolicyForm ICatchPolicy.ParentForm
        {
            set
            {
                parentForm = value;
                // Column 6 is the date column: row cells run index, check box, policy number,
                // plate, insured, kind, date. The old captions are saved first so Close can
                // restore them.
                oldLabelText = parentForm.lbDatetime.Text;
                oldColumnText = parentForm.table.ColumnModel.Columns[6].Text;
                parentForm.lbDatetime.Text = "签单日期";
                parentForm.table.ColumnModel.Columns[6].Text = "签单日期";
            }
        }

        List<string> ICatchPolicy.PolicyNoList
        {
            set
            {
                policyNoList = value;
            }
        }

        public Taiping()
        {
            // These ServicePointManager settings apply to the whole process, not only to this
            // client. The callback accepts a server certificate only when validation reports no
            // policy errors.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
        }

        private void initHttpClient()
        {
            if (httpClient != null)
            {
                httpClient.Dispose();
                httpClient = null;
            }

            token = "";
            // Cookies are kept even though this API authenticates by the X-Token header. An
            // account proxy, when set, routes every request.
            HttpClientHandler handler = new HttpClientHandler() { CookieContainer = new CookieContainer(), UseCookies = true };
            if (!string.IsNullOrEmpty(insCompInfo.Proxy))
            {
                handler.Proxy = new WebProxy(insCompInfo.Proxy);
                handler.UseProxy = true;
            }

            httpClient = new HttpClient(handler);
            // Limits a buffered reply to 1,024,000 bytes. A larger reply makes the blocking
            // .Result call throw.
            httpClient.MaxResponseContentBufferSize = 1024000;
            httpClient.DefaultRequestHeaders.Add("user-agent", "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/49.0.2623.112 Safari/537.36");
            httpClient.DefaultRequestHeaders.Accept.ParseAdd("application/json");
            httpClient.DefaultRequestHeaders.Connection.Add("keep-alive");
            httpClient.Timeout = TimeSpan.FromSeconds(60);
        }

        #region 登录

        private bool login()
        {
            // Cleared before the attempt, so a failed login leaves no stale token and the next
            // request tries to log in again.
            token = "";
            var content = new FormUrlEncodedContent(new Dictionary<string, string>()
            {
                {"username", insCompInfo.AccountInfo.UserName ?? ""},
                {"password", md5(insCompInfo.AccountInfo.Password ?? "")},
            });

            HttpResponseMessage response;
            try
            {
                // The .Result call blocks. Network failures arrive wrapped in AggregateException
                // and are the only case caught here; a non-JSON reply makes parse throw to the
                // caller instead.
                response = httpClient.PostAsync(apiUrl + "/login", content).Result;
            }
            catch (AggregateException)
            {
                if (!string.IsNullOrEmpty(insCompInfo.Proxy))
                {
                    showMessage("连接失败, 联系管理员请检查VPN代理");
                }
                else
                {
                    showMessage("请检查太平车险系统是否正常连接");
                }

                return false;
            }

            JObject jo = parse(response);
            // A missing code reads as -1, which counts as failure. A code of 0 with an empty token
            // also fails.
            int code = (int?)jo["code"] ?? -1;
            if (code != SuccessCode || string.IsNullOrEmpty((string)jo["token"]))
            {
                string message = (string)jo["msg"];
                // Shows the server's msg. If msg is absent it shows the code instead, for example
                // "登录失败, 返回码: 1001".
                showMessage(string.IsNullOrEmpty(message) ? "登录失败, 返回码: " + code : message);
                return false;
            }

            token = (string)jo["token"];
            return true;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and writes each of the 16 bytes as two lowercase hex digits,
        /// giving the 32-character form the login form expects.
        /// </summary>
        private static string md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in bytes)
                {
                    sb.Append(b.ToString("x2"));
                }

                return sb.ToString();
            }
        }

        #endregion

        #region 请求

        /// <summary>
        /// 应答解析为 JSON; HTTP 401 视为令牌失效
        /// </summary>
        private static JObject parse(HttpResponseMessage response)
        {
            // Any HTTP 401 becomes {"code":401}, whatever the body says, so request can detect an
            // expired token in one place.
            string text = response.Content.ReadAsStringAsync().Result.Trim();
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return new JObject { { "code", NotLoginCode } };
            }

            // A body that is not a JSON object, such as an HTML error page, throws. The message
            // carries the HTTP status and at most the first 200 characters of the body.
            if (!text.StartsWith("{"))
            {
                throw new Exception("太平系统返回异常 (HTTP " + (int)response.StatusCode + "): " + (text.Length > 200 ? text.Substring(0, 200) + "..." : text));
            }

            return JObject.Parse(text);
        }

        private JObject send(string pathAndQuery)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, apiUrl + pathAndQuery);
            // Sent on every GET. Before login it is an empty string.
            request.Headers.Add("X-Token", token ?? "");
            return parse(httpClient.SendAsync(request).Result);
        }

        /// <summary>
        /// GET 一个接口; 令牌失效 (或尚未登录) 时重新登录并重试一次. 重新登录失败返回 null
        /// </summary>
        private JObject request(string pathAndQuery)
        {
            // With no token the first send is skipped and jo stays null, which forces a login.
            // Only one retry is made, and a second 401 yields null. Any other code is returned for
            // the caller to check.
            JObject jo = string.IsNullOrEmpty(token) ? null : send(pathAndQuery);
            if (jo == null || (int?)jo["code"] == NotLoginCode)
            {
                if (!login())
                {
                    return null;
                }

                // This repeat send can still throw, just like the first.
                jo = send(pathAndQuery);
                if ((int?)jo["code"] == NotLoginCode)
                {
                    return null;
                }
            }

            return jo;
        }

        /// <summary>
        /// 取明细接口的 data; 失败时抛出带太平系统提示的异常
        /// </summary>
        private JToken getData(string pathAndQuery)
        {
            JObject jo = request(pathAndQuery);
            if (jo == null)
            {
                throw new Exception("太平系统令牌已失效, 重新登录失败");
            }

            // Any non-zero code throws with the server's msg, for example 404 "保单不存在". A missing
            // data field becomes a JSON null so that callers can test its Type.
            int code = (int?)jo["code"] ?? -1;
            if (code != SuccessCode)
            {
                string message = (string)jo["msg"];
                throw new Exception(string.IsNullOrEmpty(message) ? "太平系统返回码: " + code : message);
            }

            return jo["data"] ?? JValue.CreateNull();
        }

        /// <summary>
        /// 逐页查询列表, 每一项交给 onItem
        /// </summary>
        private void queryList(string path, string query, Action<JToken> onItem)
        {
            // pages starts at 1 so the first page is always fetched, then it takes the server's
            // count. With pages = 3, pages 1, 2 and 3 are requested. Paging stops early on a
            // failed re-login (login has already shown its message), on an error code, or on an
            // empty items page.
            int page = 1;
            int pages = 1;
            do
            {
                // query must hold at least one field because "&page=" is appended to it. For
                // example, "date=2024-01-05" turns into "/policies?date=2024-01-05&page=2".
                JObject jo = request(path + "?" + query + "&page=" + page);
                if (jo == null)
                {
                    return;
                }

                int code = (int?)jo["code"] ?? -1;
                if (code != SuccessCode)
                {
                    string message = (string)jo["msg"];
                    showMessage("查询失败: " + (string.IsNullOrEmpty(message) ? "返回码 " + code : message));
                    return;
                }

                JArray items = jo["items"] as JArray;
                if (items == null || items.Count == 0)
                {
                    return;
                }

                if (page == 1)
                {
                    // total is used only for the warning above 150 items. When it is missing, the
                    // first page's item count stands in.
                    int total = (int?)jo["total"] ?? items.Count;
                    if (total > 150)
                    {
                        showMessage("当前保单数较多, 请耐心等待!");
                    }

                    // The page count is read only from page 1. A missing "pages" means a single
                    // page.
                    pages = (int?)jo["pages"] ?? 1;
                }

                foreach (JToken item in items)
                {
                    onItem(item);
                }

                page++;
            }
            while (page <= pages);
        }

        #endregion

        #region 保单

        private void queryPolicy()
        {
            // Both collections are rebuilt so that list indexes follow the order of this query.
            // Row numbers, however, come from the table's current row count at the time each row
            // is added.
            policyNoList = new List<string>();
            policyTypeList = new Dictionary<string, string>();
            // Each filter is escaped. An empty value asks the server not to filter by that field.
            string query = "plate=" + Uri.EscapeDataString(parentForm.CarNo ?? "")
                + "&insured=" + Uri.EscapeDataString(parentForm.Customer ?? "")
                + "&date=" + Uri.EscapeDataString(parentForm.OperateTime ?? "");
            queryList("/policies", query, item =>
            {
                string policyNo = (string)item["policyNo"] ?? "";
                string carNO = (string)item["plate"] ?? "";
                string customer = (string)item["insured"] ?? "";
                string time = (string)item["signDate"] ?? "";
                string typeNo = kindType((string)item["kind"]);
                string type = typeNo == "0" ? "商业" : (typeNo == "1" ? "交强" : "未知");
                // For a duplicate policy number the dictionary keeps the last kind it saw, while
                // the list holds one entry per occurrence.
                policyTypeList[policyNo] = typeNo;
                policyNoList.Add(policyNo);
                // BeginInvoke queues the row on the form's UI thread without waiting, so rows can
                // still appear after this method returns.
                parentForm.BeginInvoke(new Action(() =>
                {
                    // The Tag is the zero-based row index. It matches the position in policyNoList
                    // when the table started out empty.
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

        private CatchResultData queryDetail(int id)
        {
            // The id is zero-based, but the message is one-based: id 5 reports "第 6 张".
            if (policyNoList == null || id < 0 || id >= policyNoList.Count)
            {
                throw new Exception("保单列表中没有第 " + (id + 1) + " 张保单");
            }

            return queryPolicyDetailByNo(policyNoList[id]);
        }

        private CatchResultData queryPolicyDetailByNo(string policyNo)
        {
            // Makes two GETs, the policy and then its items. If either fails, getData throws and
            // nothing is returned.
            string path = "/policy/" + Uri.EscapeDataString(policyNo);
            JToken policy = getData(path);
            JObject result = new JObject();
            result["policyNo"] = policyNo;
            result["policy"] = policy;
            result["items"] = getData(path + "/items");

            // The kind from the detail wins. If it is absent or unknown, or data is not an object,
            // the kind stored during the list query is used; otherwise the result is "-1". For
            // example, a detail kind of "BZ" gives "1".
            string typeNo = policy.Type == JTokenType.Object ? kindType((string)policy["kind"]) : "-1";
            if (typeNo == "-1" && policyTypeList.ContainsKey(policyNo))
            {
                typeNo = policyTypeList[policyNo];
            }

            CatchResultData resultData = new CatchResultData();
            resultData.WebData = result.ToString(Formatting.None);
            resultData.Html = "";
            resultData.InsuranceType = typeNo;
            return resultData;
        }

        #endregion

        #region 投保单

        private void queryApplyPolicyNo()
        {
            // Proposals are filtered by date only; the plate and insured fields are not sent.
            // applyPolicyList must already exist, which QueryApplyPolicy ensures.
            queryList("/proposals", "date=" + Uri.EscapeDataString(parentForm.OperateTime ?? ""), item =>
            {
                applyPolicyList.Add(new PolicyItem()
                {
                    AppPolicyNo = (string)item["proposalNo"] ?? "",
                    CarNo = (string)item["plate"],
                    Customer = (string)item["insured"],
                    InsuranceType = kindType((string)item["kind"]),
                    OperationTime = (string)item["inputDate"],
                });
            });
        }

        private CatchResultData queryApplyPolicyDetail(int id)
        {
            // The id must lie between 0 and the count QueryApplyPolicy returned minus one.
            // Otherwise the list indexer throws.
            PolicyItem item = applyPolicyList[id];
            JToken proposal = getData("/proposal/" + Uri.EscapeDataString(item.AppPolicyNo));
            JObject result = new JObject();
            result["proposalNo"] = item.AppPolicyNo;
            result["proposal"] = proposal;

            string typeNo = proposal.Type == JTokenType.Object ? kindType((string)proposal["kind"]) : "-1";
            CatchResultData resultData = new CatchResultData();
            resultData.WebData = result.ToString(Formatting.None);
            resultData.Html = "";
            // The detail's kind wins over the kind in the list item.
            resultData.InsuranceType = typeNo == "-1" ? item.InsuranceType : typeNo;
            resultData.Remarks = item.AppPolicyNo;
            return resultData;
        }

        #endregion

        #region 工具

        /// <summary>
        /// 太平险种: SY 商业 → "0", BZ 交强 → "1", 其他 "-1"
        /// </summary>
        private static string kindType(string kind)
        {
            // Matching is exact and case-sensitive. Null and any other value map to "-1".
            if (kind == "SY")
            {
                return "0";
            }
            else if (kind == "BZ")
            {
                return "1";
            }

            return "-1";
        }

        private void showMessage(string message)
        {
            // Invoke runs the modal box on the UI thread and waits for it, so the calling query
            // pauses until the user closes the dialog.
            parentForm.Invoke(new Action(() =>
            {
                MessageBox.Show(parentForm, message, "提示");
            }));
        }

        private bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Accepts a certificate only when validation found no errors.
            return errors == SslPolicyErrors.None;
        }

        #endregion

        void ICatchPolicy.Close()
        {
            // After Close, any request needs InsCompInfo assigned again, because that assignment
            // is what builds a new client.
            if (httpClient != null)
            {
                httpClient.Dispose();
                httpClient = null;
            }

            token = "";
            // Restores the captions only if ParentForm was set and had saved them.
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
            // A new list each time. If paging stops early, the count covers only the proposals
            // collected before it stopped.
            applyPolicyList = new List<PolicyItem>();
            queryApplyPolicyNo();
            return applyPolicyList.Count;
        }
    }
}
