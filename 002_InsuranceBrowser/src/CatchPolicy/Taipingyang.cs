/*
 * 太平洋车险系统 (client code "tpy"): JSON 接口, 会话靠 Cookie.
 * 地址都在账号 CompUrl 的 scheme://host:port 之下, 前缀 /ecar. 请求和应答都是 UTF-8 JSON.
 * 应答都带 "resultCode" (字符串 "0" 为成功) 和出错时的 "message".
 *
 * POST /ecar/auth/login          请求体 {"userCode", "password", "macAddress"} (口令为明文, MAC 为账号的 MacAddress, 可为 "")
 *     成功 {"resultCode":"0","message":"登录成功"} 并以 Set-Cookie 下发会话 Cookie (如 ECARSESSION)
 *     口令错 {"resultCode":"1","message":"用户名或密码错误"}; 其他非 "0" 同样把 message 提示给用户
 * POST /ecar/policy/queryList    请求体 {"licenseNo", "insuredName", "inputDate" (yyyy-MM-dd, 录单日期), "pageNo" (从 1 起), "pageSize" (20)}
 *     空的 licenseNo / insuredName 表示不按它过滤
 *     {"resultCode":"0","total":t,"pageNo":k,"pageSize":20,
 *      "data":[{"policyNo","licenseNo","insuredName","riskCode":"CAA" 商业 | "CZA" 交强,"inputDate":"yyyy-MM-dd"}]}
 *     页数 = ceil(total / pageSize), 客户端逐页请求直到最后一页
 * GET  /ecar/policy/basic?policyNo=...     {"resultCode":"0","data":{保单基本信息, 含 "policyNo", "riskCode"}}
 * GET  /ecar/policy/vehicle?policyNo=...   {"resultCode":"0","data":{车辆信息}}
 * GET  /ecar/policy/coverage?policyNo=...  {"resultCode":"0","data":[险别]}
 * GET  /ecar/policy/fee?policyNo=...       {"resultCode":"0","data":{保费, 车船税}}
 *     保单不存在 {"resultCode":"404","message":"保单不存在"}
 *     WebData = {"policyNo", "basic", "vehicle", "coverage", "fee"} (各为对应应答的 data), Html = ""
 * POST /ecar/proposal/queryList  请求体 {"inputDate", "pageNo", "pageSize"}
 *     应答同保单列表, data 项为 {"proposalNo","licenseNo","insuredName","riskCode","inputDate"}
 * GET  /ecar/proposal/detail?proposalNo=... {"resultCode":"0","data":{投保单信息, 含 "riskCode"}}
 *     WebData = {"proposalNo", "proposal"}, Html = "", Remarks = 投保单号
 *
 * 未登录或会话过期: 任何接口应答 {"resultCode":"401","message":"未登录"} (HTTP 401 也按此处理),
 * 这时重新登录一次再重试该请求.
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
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace InsuranceBrowser.CatchPolicy
{
    /// <summary>
    /// 太平洋车险系统抓单
    /// </summary>
    public class Taipingyang : ICatchPolicy
    {
        /// <summary>
        /// Sent as pageSize and used with the server's total to work out how many pages to request.
        /// </summary>
        private const int PageSize = 20;
        /// <summary>
        /// resultCode is a string, so these codes are compared as strings. "401" is also what send
        /// builds for an HTTP 401 status.
        /// </summary>
        private const string SuccessCode = "0";
        private const string NotLoginCode = "401";
        /// <summary>
        /// The scheme, host and port of CompUrl. Every path, including its "/ecar" prefix, is
        /// appended to it, so InsCompInfo must be assigned before any request.
        /// </summary>
        private string baseUrl = "";
        private InsCompInfo insCompInfo;
        private CatchPolicyForm parentForm;
        /// <summary>
        /// QueryPolicyDetail(id) looks up entry id here. queryPolicy rebuilds it through addRow,
        /// and the PolicyNoList setter replaces it with an imported list.
        /// </summary>
        private List<string> policyNoList;
        /// <summary>
        /// 列表中保单号对应的险别 ("0" 商业, "1" 交强)
        /// </summary>
        private Dictionary<string, string> policyTypeList = new Dictionary<string, string>();
        /// <summary>
        /// Created by QueryApplyPolicy and indexed by SubmitApplyPolicy, so a proposal query has to
        /// come first.
        /// </summary>
        private List<PolicyItem> applyPolicyList;
        private HttpClient httpClient;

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
                // A new client, with a new CookieContainer, drops the session cookie, so the next
                // request meets a 401 and logs in again.
                initHttpClient();
            }
        }

        CatchPolicyForm ICatchPolicy.ParentForm
        {
            set
            {
                parentForm = value;
            }
        }

        List<string> ICatchPolicy.PolicyNoList
        {
            set
            {
                policyNoList = value;
            }
        }

        public Taipingyang()
        {
            // These ServicePointManager settings are process-wide, and the callback accepts only
            // certificates with no validation errors.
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

            // The session lives entirely in this CookieContainer. The login's Set-Cookie is stored
            // here and sent back with every later request.
            HttpClientHandler handler = new HttpClientHandler() { CookieContainer = new CookieContainer(), UseCookies = true };
            if (!string.IsNullOrEmpty(insCompInfo.Proxy))
            {
                handler.Proxy = new WebProxy(insCompInfo.Proxy);
                handler.UseProxy = true;
            }

            httpClient = new HttpClient(handler);
            // A buffered reply over 1,024,000 bytes makes the blocking .Result call throw.
            httpClient.MaxResponseContentBufferSize = 1024000;
            httpClient.DefaultRequestHeaders.Add("user-agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; Trident/7.0; rv:11.0) like Gecko");
            httpClient.DefaultRequestHeaders.Accept.ParseAdd("application/json");
            httpClient.DefaultRequestHeaders.Connection.Add("keep-alive");
            httpClient.Timeout = TimeSpan.FromSeconds(60);
        }

        #region 登录

        private bool login()
        {
            // The password is sent in plain text. A missing MacAddress is sent as an empty string.
            JObject body = new JObject
            {
                { "userCode", insCompInfo.AccountInfo.UserName ?? "" },
                { "password", insCompInfo.AccountInfo.Password ?? "" },
                { "macAddress", insCompInfo.AccountInfo.MacAddress ?? "" },
            };

            JObject jo;
            try
            {
                // Sent through send rather than request, so a 401 reply here is treated as a
                // failed login rather than leading to another login.
                jo = send(HttpMethod.Post, "/ecar/auth/login", body);
            }
            catch (AggregateException)
            {
                // Both exception types are reported as a connection failure. A non-JSON reply
                // throws a plain Exception from send, which is not caught here.
                showConnectFailed();
                return false;
            }
            catch (HttpRequestException)
            {
                showConnectFailed();
                return false;
            }

            // A missing resultCode reads as null, which is not "0", so it counts as failure.
            string code = (string)jo["resultCode"];
            if (code != SuccessCode)
            {
                string message = (string)jo["message"];
                if (string.IsNullOrEmpty(message))
                {
                    message = "登录失败, 返回码: " + code;
                }

                showMessage(message);
                return false;
            }

            // Success depends only on resultCode. The session cookie, if the server sent one, is
            // already held in the handler's CookieContainer.
            return true;
        }

        private void showConnectFailed()
        {
            // With a proxy configured the message points at the VPN proxy; otherwise it points at
            // the insurer's system.
            if (!string.IsNullOrEmpty(insCompInfo.Proxy))
            {
                showMessage("连接失败, 联系管理员请检查VPN代理");
            }
            else
            {
                showMessage("请检查太平洋车险系统是否正常连接");
            }
        }

        #endregion

        #region 请求

        /// <summary>
        /// 发一次请求, 应答解析为 JSON; HTTP 401 视为未登录
        /// </summary>
        private JObject send(HttpMethod method, string path, JObject body)
        {
            // body is null for GETs and non-null for POSTs. A body is serialized on one line as
            // UTF-8 JSON.
            HttpRequestMessage request = new HttpRequestMessage(method, baseUrl + path);
            if (body != null)
            {
                request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            }

            HttpResponseMessage response = httpClient.SendAsync(request).Result;
            string text = response.Content.ReadAsStringAsync().Result.Trim();
            // Any HTTP 401 becomes {"resultCode":"401"}, whatever the body says, so request sees
            // an expired session the same way in both forms.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return new JObject { { "resultCode", NotLoginCode } };
            }

            // A body that is not a JSON object throws with the HTTP status and at most 200
            // characters of text.
            if (!text.StartsWith("{"))
            {
                throw new Exception("太平洋系统返回异常 (HTTP " + (int)response.StatusCode + "): " + cut(text));
            }

            return JObject.Parse(text);
        }

        /// <summary>
        /// 发请求; 会话失效时重新登录并重试一次. 重新登录失败返回 null
        /// </summary>
        private JObject request(HttpMethod method, string path, JObject body)
        {
            // The request is always tried first, because the CookieContainer decides whether a
            // session exists. Only a "401" leads to a login and exactly one retry.
            JObject jo = send(method, path, body);
            if ((string)jo["resultCode"] == NotLoginCode)
            {
                if (!login())
                {
                    return null;
                }

                // The body object is sent again unchanged; send only reads it.
                jo = send(method, path, body);
                if ((string)jo["resultCode"] == NotLoginCode)
                {
                    return null;
                }
            }

            return jo;
        }

        /// <summary>
        /// 取明细接口的 data; 失败时抛出带太平洋系统提示的异常
        /// </summary>
        private JToken getData(string path)
        {
            // A null result means the re-login failed, and login has already shown the reason.
            JObject jo = request(HttpMethod.Get, path, null);
            if (jo == null)
            {
                throw new Exception("太平洋系统登录已失效, 重新登录失败");
            }

            // Any code other than "0" throws with the server's message, for example "404" "保单不存在".
            // A missing data field becomes a JSON null.
            string code = (string)jo["resultCode"];
            if (code != SuccessCode)
            {
                string message = (string)jo["message"];
                throw new Exception(string.IsNullOrEmpty(message) ? "太平洋系统返回码: " + code : message);
            }

            return jo["data"] ?? JValue.CreateNull();
        }

        #endregion

        #region 保单列表

        private void queryPolicy()
        {
            policyNoList = new List<string>();
            policyTypeList = new Dictionary<string, string>();
            JObject filter = new JObject
            {
                { "licenseNo", parentForm.CarNo ?? "" },
                { "insuredName", parentForm.Customer ?? "" },
                { "inputDate", parentForm.OperateTime ?? "" },
            };
            queryList("/ecar/policy/queryList", filter, item =>
            {
                string policyNo = (string)item["policyNo"] ?? "";
                string typeNo = riskType((string)item["riskCode"]);
                policyTypeList[policyNo] = typeNo;
                addRow(policyNo, (string)item["licenseNo"], (string)item["insuredName"], typeNo, (string)item["inputDate"]);
            });
        }

        /// <summary>
        /// 按条件逐页查询列表 (保单或投保单), 每一项交给 onItem
        /// </summary>
        private void queryList(string path, JObject filter, Action<JToken> onItem)
        {
            // totalPages starts at 1 so the first page is always fetched. After that it is
            // ceil(total / 20): a total of 45 gives 3 pages and 40 gives 2. When total is missing,
            // page 1's item count stands in, so 20 items give 1 page.
            int pageNo = 1;
            int totalPages = 1;
            do
            {
                // A copy of the filter, so the paging fields never change the caller's filter
                // object.
                JObject body = new JObject(filter);
                body["pageNo"] = pageNo;
                body["pageSize"] = PageSize;
                JObject jo = request(HttpMethod.Post, path, body);
                // Stops on a failed re-login or an error code, which checkList reports. Pages
                // already handed to onItem stay collected.
                if (!checkList(jo))
                {
                    return;
                }

                JArray data = jo["data"] as JArray;
                // An empty page ends paging even if the computed page count is higher.
                if (data == null || data.Count == 0)
                {
                    return;
                }

                if (pageNo == 1)
                {
                    int total = (int?)jo["total"] ?? data.Count;
                    if (total > 150)
                    {
                        showMessage("当前保单数较多, 请耐心等待!");
                    }

                    totalPages = (int)Math.Ceiling((double)total / PageSize);
                }

                foreach (JToken item in data)
                {
                    onItem(item);
                }

                pageNo++;
            }
            while (pageNo <= totalPages);
        }

        /// <summary>
        /// 列表应答是否可用; 太平洋系统报错时提示其 message
        /// </summary>
        private bool checkList(JObject jo)
        {
            // A null reply means login already failed and showed its message, so nothing more is
            // reported here.
            if (jo == null)
            {
                return false;
            }

            string code = (string)jo["resultCode"];
            if (code != SuccessCode)
            {
                string message = (string)jo["message"];
                showMessage("查询失败: " + (string.IsNullOrEmpty(message) ? "返回码 " + code : message));
                return false;
            }

            return true;
        }

        private void addRow(string policyNo, string carNo, string customer, string typeNo, string time)
        {
            // Turns the type code into the label shown in the table.
            string type = typeNo == "0" ? "商业" : (typeNo == "1" ? "交强" : "未知");
            // Added in the same order as the rows, so a row's Tag is its index here when the table
            // started out empty.
            policyNoList.Add(policyNo);
            // BeginInvoke queues the row without waiting, and missing fields become empty cells.
            // The cells run index, check box, policy number, plate, insured, kind, date, upload
            // link and a blank.
            parentForm.BeginInvoke(new Action(() =>
            {
                int i = parentForm.table.TableModel.Rows.Count + 1;

                parentForm.table.TableModel.Rows.Add(
                new XPTable.Models.Row(new XPTable.Models.Cell[]{
                new XPTable.Models.Cell(i){ Tag = i - 1 },
                new XPTable.Models.Cell((string)null, false),
                new XPTable.Models.Cell(policyNo),
                new XPTable.Models.Cell(carNo ?? ""),
                new XPTable.Models.Cell(customer ?? ""),
                new XPTable.Models.Cell(type),
                new XPTable.Models.Cell(time ?? ""),
                new XPTable.Models.Cell("上传"){ ForeColor = Color.SteelBlue, Editable = false},
                new XPTable.Models.Cell(""),
                }));
            }));
        }

        #endregion

        #region 保单明细

        private CatchResultData queryDetail(int id)
        {
            // The id is zero-based, but the message is one-based: id 0 reports "第 1 张".
            if (policyNoList == null || id < 0 || id >= policyNoList.Count)
            {
                throw new Exception("保单列表中没有第 " + (id + 1) + " 张保单");
            }

            return queryPolicyDetailByNo(policyNoList[id]);
        }

        private CatchResultData queryPolicyDetailByNo(string policyNo)
        {
            // The number is escaped once and reused in four GETs, made in order: basic, vehicle,
            // coverage, fee. If any of them fails, getData throws and no result is built.
            string no = Uri.EscapeDataString(policyNo);
            JToken basic = getData("/ecar/policy/basic?policyNo=" + no);
            JObject result = new JObject();
            result["policyNo"] = policyNo;
            result["basic"] = basic;
            result["vehicle"] = getData("/ecar/policy/vehicle?policyNo=" + no);
            result["coverage"] = getData("/ecar/policy/coverage?policyNo=" + no);
            result["fee"] = getData("/ecar/policy/fee?policyNo=" + no);

            // riskCode in the basic data wins. If it is absent or unknown, the code saved from the
            // list is used, else "-1".
            string typeNo = basic.Type == JTokenType.Object ? riskType((string)basic["riskCode"]) : "-1";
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
            // Proposals are filtered by input date only. applyPolicyList must already exist, which
            // QueryApplyPolicy ensures.
            JObject filter = new JObject { { "inputDate", parentForm.OperateTime ?? "" } };
            queryList("/ecar/proposal/queryList", filter, item =>
            {
                applyPolicyList.Add(new PolicyItem()
                {
                    AppPolicyNo = (string)item["proposalNo"] ?? "",
                    CarNo = (string)item["licenseNo"],
                    Customer = (string)item["insuredName"],
                    InsuranceType = riskType((string)item["riskCode"]),
                    OperationTime = (string)item["inputDate"],
                });
            });
        }

        private CatchResultData queryApplyPolicyDetail(int id)
        {
            // The id must be below the count QueryApplyPolicy returned, or the list indexer
            // throws.
            PolicyItem item = applyPolicyList[id];
            JToken proposal = getData("/ecar/proposal/detail?proposalNo=" + Uri.EscapeDataString(item.AppPolicyNo));
            JObject result = new JObject();
            result["proposalNo"] = item.AppPolicyNo;
            result["proposal"] = proposal;

            string typeNo = proposal.Type == JTokenType.Object ? riskType((string)proposal["riskCode"]) : "-1";
            CatchResultData resultData = new CatchResultData();
            resultData.WebData = result.ToString(Formatting.None);
            resultData.Html = "";
            // riskCode in the detail wins over the one in the list item.
            resultData.InsuranceType = typeNo == "-1" ? item.InsuranceType : typeNo;
            resultData.Remarks = item.AppPolicyNo;
            return resultData;
        }

        #endregion

        #region 工具

        /// <summary>
        /// 太平洋险种代码: CAA 商业 → "0", CZA 交强 → "1", 其他 "-1"
        /// </summary>
        private static string riskType(string riskCode)
        {
            // Matching is exact and case-sensitive. Null and any other code map to "-1".
            if (riskCode == "CAA")
            {
                return "0";
            }
            else if (riskCode == "CZA")
            {
                return "1";
            }

            return "-1";
        }

        private static string cut(string text)
        {
            // Keeps the first 200 characters and adds "..." when text is longer. Shorter text is
            // returned as is.
            return text.Length > 200 ? text.Substring(0, 200) + "..." : text;
        }

        private void showMessage(string message)
        {
            // Invoke waits for the modal box to close, so the caller pauses until the user
            // dismisses it.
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
            // Disposing the client drops the session cookie. Requests made afterwards need
            // InsCompInfo assigned again to build a new client.
            if (httpClient != null)
            {
                httpClient.Dispose();
                httpClient = null;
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
            // A new list on every call. If paging stops early, the returned count covers only the
            // proposals gathered before that point.
            applyPolicyList = new List<PolicyItem>();
            queryApplyPolicyNo();
            return applyPolicyList.Count;
        }
    }
}
