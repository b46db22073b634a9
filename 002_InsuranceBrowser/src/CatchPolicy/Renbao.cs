/*
 * Logs into a web insurance portal with the configured account, lists issued vehicle policies and
 * pending proposals matching the parent form's filters, and fetches each record's detail pages as
 * raw HTML packed into JSON. Setting InsCompInfo derives the host and builds the shared
 * HttpClient, so it has to happen before Login or any query. Login first scrapes a one-time lt
 * token from the login page, then posts the credentials and reads comCode, which the list and
 * detail requests send. QueryPolicyList fills policyNoList and adds matching table rows on the UI
 * thread, and QueryPolicyDetail(id) reads that list by index. QueryApplyPolicy fills
 * applyPolicyNoList, which SubmitApplyPolicy indexes; every request blocks on .Result.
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
using System.Text;
using System.Web;
using System.Windows.Forms;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;

namespace InsuranceBrowser.CatchPolicy
{
    /// <summary>
    /// Result of one detail fetch: WebData carries the JSON or an error string, InsuranceType is
    /// "0" or "1" for policies, and Remarks carries the proposal number for proposals.
    /// </summary>
    public class CatchResultData
    {
        public string WebData { get; set; }

        public string Html { get; set; }

        public string InsuranceType { get; set; }

        public string Remarks { get; set; }
    }

    /// <summary>
    /// Plain record of one policy's identifying fields, with MoreInfo for any extra name/value
    /// pairs.
    /// </summary>
    public class PolicyItem
    {
        public string AppPolicyNo { get; set; }
        public string PolicyNo { get; set; }
        public string CarNo { get; set; }
        public string OperationTime { get; set; }
        public string InsuranceType { get; set; }
        public string Customer { get; set; }

        public string ID { get; set; }

        public Dictionary<string, string> MoreInfo { get; set; }
    }

    /// <summary>
    /// Portal-specific ICatchPolicy implementation; every member works through the single
    /// httpClient, so the portal's session cookies are kept by that client and lost whenever it is
    /// rebuilt.
    /// </summary>
    public class Renbao : ICatchPolicy
    {
        /// <summary>
        /// carNo and customer hold GB2312 URL-encoded text, set by queryPolicy and pasted straight
        /// into the list request body.
        /// </summary>
        private string carNo = "";
        private string customer = "";
        private string operateTime = "";
        /// <summary>
        /// Bare host name; the code adds the scheme and port per endpoint (8888 for login, 8000 for
        /// business pages).
        /// </summary>
        private string host = "";
        /// <summary>
        /// Filled only by loginAfter; until a login succeeds it stays empty and the requests send
        /// an empty comCode.
        /// </summary>
        private string comCode = "";
        private InsCompInfo insCompInfo;
        private CatchPolicyForm parentForm;
        /// <summary>
        /// Zero-based positions here line up with the Tag of the rows query adds, which is how
        /// QueryPolicyDetail(id) finds a policy number.
        /// </summary>
        private List<string> policyNoList;
        private System.Net.Http.HttpClient httpClient;
        private List<string> applyPolicyNoList;
        InsCompInfo ICatchPolicy.InsCompInfo
        {
            get
            {
                return insCompInfo;
            }

            set
            {
                insCompInfo = value;
                if (insCompInfo.CompUrl.Contains("http"))
                {
                    host = new Uri(insCompInfo.CompUrl).Host;
                }
                else
                {
                    host = insCompInfo.CompUrl;
                }

                // Each assignment replaces the client, discarding any logged-in session, so a new
                // login is needed afterwards.
                initHttpClient();
            }
        }

        CatchPolicyForm ICatchPolicy.ParentForm
        {
            set
            {
                // Renames the date label and table column 6 for this portal; Close puts the
                // original captions back.
                parentForm = value;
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

        public Renbao()
        {
            // ServicePointManager settings apply to the whole process, so this constructor changes
            // TLS versions and certificate checks for every other connection too.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // The callback accepts a server certificate only when there are no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
        }

        /// <summary>
        /// Disposes any earlier client first, then builds a new one through the configured proxy
        /// when InsCompInfo.Proxy is set.
        /// </summary>
        private void initHttpClient()
        {
            if (httpClient != null)
            {
                httpClient.Dispose();
                httpClient = null;
            }

            if (!string.IsNullOrEmpty(insCompInfo.Proxy))
            {
                HttpClientHandler handlder = new HttpClientHandler() { Proxy = (IWebProxy)new WebProxy(insCompInfo.Proxy), UseProxy = true };
                httpClient = new HttpClient(handlder);
            }
            else
            {
                httpClient = new HttpClient();
            }

            // Responses larger than 256000 bytes cannot be buffered and make the read throw; the
            // timeout is 60 seconds per request.
            httpClient.MaxResponseContentBufferSize = 256000;
            httpClient.DefaultRequestHeaders.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; WOW64; Trident/4.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E)");
            httpClient.DefaultRequestHeaders.Connection.Add("keep-alive");
            httpClient.Timeout = TimeSpan.FromSeconds(60);
        }

        /// <summary>
        /// Returns true for any reply that does not contain the wrong-credentials text, after
        /// loading comCode; returns false on a connection failure or bad credentials.
        /// </summary>
        private bool login()
        {
            string url = "https://" + host + ":8888/casserver/login?service=http%3A%2F%2F" + host + "%3A80%2Fportal%2Findex.jsp";
            // getIt returns null only when the page could not be fetched (a message box is already
            // shown); an empty string means the page had no lt field and the post still goes
            // ahead.
            var lt = getIt();
            if (lt == null)
            {
                return false;
            }

            var content = new FormUrlEncodedContent(new Dictionary<string, string>()
            {
                {"_eventId", "submit"},
                {"button.x", "25"},
                {"button.y", "9"},
                {"errorKey", "null"},
                {"key", "yes"},
                {"loginMethod", "nameAndPwd"},
                {"lt", lt},
                {"password", insCompInfo.AccountInfo.Password},
                {"pcguid", ""},
                {"PTAVersion", ""},
                {"rememberFlag", ""},
                {"Signature", ""},
                {"toSign", ""},
                {"userMac", ""},
                {"username", insCompInfo.AccountInfo.UserName},
            });

            // The post goes to the same login URL the token came from, so both requests share the
            // client's cookies.
            string str = httpClient.PostAsync(url, content).Result.Content.ReadAsStringAsync().Result;
            if (str.Contains("用户名或密码错误"))
            {
                // Invoke blocks this worker thread until the user closes the message box on the UI
                // thread.
                parentForm.Invoke(new Action(() =>
                {
                    MessageBox.Show(parentForm, "用户名或密码错误", "提示");
                }));
            }else
            {
                loginAfter();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the value attribute of the element with id comCode on the policy query page; if
        /// the element is absent, comCode keeps its previous value.
        /// </summary>
        private void loginAfter()
        {
            string url = "http://" + host + ":8000/prpall/business/preparePolicyQueryCode.do";
            var html = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(html);
            var comCodeNode = doc.GetElementbyId("comCode");
            if (comCodeNode != null)
            {
                comCode = comCodeNode.Attributes["value"].Value;
            }
        }

        /// <summary>
        /// Fetches the login page and returns the value of its hidden input named lt, which the
        /// login post must echo back.
        /// </summary>
        private string getIt()
        {
            string result = "";
            string url = "https://" + host + ":8888/casserver/login?service=http%3A%2F%2F" + host + "%3A80%2Fportal%2Findex.jsp";
            string html = "";
            try
            {
                html = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            }
            catch (Exception)
            {
                // The message differs by whether a proxy is configured, pointing the user at the
                // proxy or at the direct connection.
                if (!string.IsNullOrEmpty(insCompInfo.Proxy))
                {
                    MessageBox.Show("连接失败, 联系管理员请检查VPN代理", "提示");
                }
                else
                {
                    MessageBox.Show("请检查人保VPN是否登录或正常连接", "提示");
                }

                return null;
            }

            HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(html);
            var node = doc.DocumentNode.SelectSingleNode("//input[@name='lt']");
            if (node != null)
            {
                result = node.Attributes["value"].Value;
            }

            return result;
        }

        /// <summary>
        /// Resets policyNoList and starts paging from page 1; the car number and customer are
        /// GB2312-encoded because the portal reads form data in that encoding, while operateTime is
        /// sent as typed.
        /// </summary>
        private void queryPolicy()
        {
            carNo = HttpUtility.UrlEncode(parentForm.CarNo, Encoding.GetEncoding("gb2312"));
            customer = HttpUtility.UrlEncode(parentForm.Customer, Encoding.GetEncoding("gb2312"));
            operateTime = parentForm.OperateTime;
            policyNoList = new List<string>();
            query(1);
        }
        /// <summary>
        /// Posts the search for one page of 50 policies, adds each result to policyNoList and the
        /// table, then recurses for the next page.
        /// </summary>
        private void query(int page = 1, bool relogin = true)
        {
            var contentPara = "queryMenuFlag=2&prpCpolicyVo.proposalNo=&riskCode=DAA&maxPrintNo=&NEWVISASWITCH=0&isDirectFee=&searchConditionSwitch=0&queryinterval=01&electronicPolicyFlag=1" +
                "&prpCpolicyVo.vinNo=&prpCpolicyVo.insuredCode=&prpCpolicyVo.contractNo=&prpCpolicyVo.startDate=&prpCpolicyVo.startDate2=&prpCpolicyVo.dmFlag=all&prpCpolicyVo.visaNo=&prpCpolicyVo.printFlag=&prpCpolicyVo.brandName=" +
                "&prpCpolicyVo.engineNo=&prpCpolicyVo.frameNo=&prpCpolicyVo.riskCode=DAA,DZA&prpCpolicyVo.appliCode=&prpCpolicyVo.apliName=&prpCpolicyVo.makeCom=&makeComDes=&prpCpolicyVo.operatorCode=" +
                "&operatorCodeDes=&prpCpolicyVo.comCode=&comCodeDes=&prpCpolicyVo.handlerCode=&handlerCodeDes=&prpCpolicyVo.handler1Code=&handler1CodeDes=&prpCpolicyVo.endDate=&prpCpolicyVo.endDate2=&comCode=" + comCode +
                "&prpCpolicyVo.policyNo=&prpCpolicyVo.policyNo2=&prpCpolicyVo.licenseNo=" + carNo + "&prpCpolicyVo.insuredName=" + this.customer + "&prpCpolicyVo.operateDate=" + operateTime + "&prpCpolicyVo.operateDate2=" + operateTime;
            var content = new StringContent(contentPara, Encoding.UTF8, "application/x-www-form-urlencoded");
            string url = "http://" + host + ":8000/prpall/business/selectPolicy.do?pageSize=50&pageNo=" + page;
            string html = httpClient.PostAsync(url, content).Result.Content.ReadAsStringAsync().Result;
            // A reply containing both "username" and "password" is treated as the login page
            // (expired session); it logs in once and retries the same page with relogin false, so
            // a second failure stops instead of looping.
            if (html.Contains("username") && html.Contains("password"))
            {
                if (relogin && login()){
                    query(page, false);
                }
                return;
            }

            // Any non-JSON reply ends the listing silently, including for pages after the first.
            if (!html.StartsWith("{"))
            {
                return;
            }
         
            JObject jo = JObject.Parse(html);
            // An empty data array ends the recursion, even if totalRecords promised more pages.
            if (jo["data"].Count() == 0)
            {
                return;
            }

            int totalRecords = (int)jo["totalRecords"];
            // The warning appears only on the first page and only above 150 records, three full
            // pages.
            if (totalRecords > 150 && page == 1)
            {
                MessageBox.Show("当前保单数较多, 请耐心等待!", "提示");
            }

            // Pages are 50 records, so 120 records give ceil(2.4) = 3 pages.
            int totalPages = (int)Math.Ceiling((double)totalRecords / 50);
            // The reply's startIndex is used as the current page number; paging continues while it
            // is below totalPages, so with 3 pages the calls go 1, 2, 3 and stop.
            int startIndex = (int)jo["startIndex"];

            foreach (var item in jo["data"])
            {
                PolcyItem c = new PolcyItem();
                string policyNo = item["policyNo"].ToString();
                string customer = item["insuredName"].ToString();
                string carNO = item["licenseNo"].ToString();
                string time = item["operateDate"]["time"].ToString();
                string type = "未知";
                string typeNo = "-1";
                
                if (policyNo.StartsWith("PDAA"))
                {
                    type = "商业";
                    typeNo = "0";
                }
                else if (policyNo.StartsWith("PDZA"))
                {
                    type = "交强";
                    typeNo = "1";
                }

                // The number is appended before the row is queued, keeping list order and row
                // order the same because BeginInvoke runs queued actions in order.
                policyNoList.Add(policyNo);
                // BeginInvoke does not wait, so rows can appear after query has returned; each
                // lambda captures this iteration's own locals.
                parentForm.BeginInvoke(new Action(() =>
                {
                    // The row number is computed when the UI thread runs the action: with 4 rows
                    // already present the new row shows 5 and its Tag is 4, its zero-based
                    // position.
                    int i = parentForm.table.TableModel.Rows.Count + 1;

                    parentForm.table.TableModel.Rows.Add(
                    new XPTable.Models.Row(new XPTable.Models.Cell[]{
                    new XPTable.Models.Cell(i){ Tag = i - 1 },
                    new XPTable.Models.Cell((string)null, false),
                    new XPTable.Models.Cell(policyNo),
                    new XPTable.Models.Cell(carNO),
                    new XPTable.Models.Cell(customer),
                    new XPTable.Models.Cell(type),
                    new XPTable.Models.Cell(GetDateTime(time)),
                    new XPTable.Models.Cell("上传"){ ForeColor = Color.SteelBlue, Editable = false},
                    new XPTable.Models.Cell(""),
                    }));
                }));
            }
            // The recursive call uses the default relogin true, so each later page may trigger its
            // own single re-login.
            if (startIndex < totalPages)
            {
                query(startIndex + 1);
            }
        }

        private string getHeaderInfo(string policyNo)
        {
            string url = "http://" + host + ":8000/prpall/business/browsePolicyNo.do?bizNo=" + policyNo;
            var header = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return header;
        }

        private string getCarInfo(string policyNo)
        {
            string url = "http://" + host + ":8000/prpall/business/showCitemCar.do?systemCode=" +
                "&editType=SHOW_POLICY&bizType=POLICY&riskCode=DAA&minusFlag=&contractNo=&originQuery=&proposalNo=&rnd325=&comCode=" + comCode + "&bizNo=" + policyNo;
            string carInfo = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return carInfo;
        }

        private string getCustInfo(string policyNo)
        {
            string url = "http://" + host + ":8000/prpall/business/showCinsured.do?systemCode=&editType=SHOW_POLICY&bizType=POLICY&riskCode=DAA&minusFlag=&contractNo=&originQuery=&proposalNo=&rnd311=&comCode=" + comCode + "&bizNo=" + policyNo;
            string cust = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return cust;
        }

        private string getSpecialMemo(string policyNo)
        {
            string url = "http://" + host + ":8000/prpall/business/showCengage.do?systemCode=&editType=SHOW_POLICY&bizType=POLICY&riskCode=DAA&minusFlag=&contractNo=&originQuery=&proposalNo=&rnd389=&comCode=" + comCode + "&bizNo=" + policyNo;
            string memo = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result ;
            return memo;
        }

        private string getMoneyData(string policyNo)
        {
            string url = "http://" + host + ":8000/prpall/business/showCplan.do?systemCode=&editType=SHOW_POLICY&bizType=POLICY&riskCode=DAA&minusFlag=&contractNo=&originQuery=&proposalNo=&rnd120=&comCode=" + comCode + "&bizNo=" + policyNo;
            string money = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return money;
        }

        private string getTotalInfo(string policyNo)
        {
            string url = "http://" + host + ":8000/prpall/business/showCmainTotal.do?systemCode=&editType=SHOW_POLICY&bizType=POLICY&riskCode=DAA&minusFlag=&contractNo=&originQuery=&proposalNo=&rnd425=&comCode=" + comCode + "&bizNo=" + policyNo;
            string total = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return total;
        }

        private string getDetailInsurance(string policyNo)
        {
            string url = "http://" + host + ":8000/prpall/business/showCitemKind.do?systemCode=&editType=SHOW_POLICY&bizType=POLICY&riskCode=DAA&minusFlag=&contractNo=&originQuery=&proposalNo=&rnd34.=&comCode=" + comCode + "&bizNo=" + policyNo;
            string detailInsurance = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return detailInsurance;
        }

        private string getJqxInfo(string policyNo)
        {
            string url = "http://" + host + ":8000/prpall/business/showCitemKindCI.do?systemCode=&editType=SHOW_POLICY&bizType=POLICY&riskCode=DAA&minusFlag=&contractNo=&originQuery=&proposalNo=&rnd199=&comCode=" + comCode + "&bizNo=" + policyNo;
            string jqxInfo = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return jqxInfo;
        }

        private string getAssistInfo(string policyNo)
        {
            string url = "http://" + host + ":8000/prpall/business/showAnciInfo.do?systemCode=&editType=SHOW_POLICY&bizType=POLICY&riskCode=DAA&minusFlag=&contractNo=&originQuery=&proposalNo=&rnd233=&comCode=" + comCode + "&bizNo=" + policyNo;
            string assistInfo = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return assistInfo;
        }

        /// <summary>
        /// Reads the engine and frame numbers from the car-info HTML and posts them to the renewal
        /// search, returning the raw reply.
        /// </summary>
        private string getXubaoInfo(string carInfo)
        {
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(carInfo);
            var engineNo = htmlDoc.GetElementbyId("prpCitemCar.engineNo");
            var frameNo = htmlDoc.GetElementbyId("prpCitemCar.frameNo");
            // If either input is missing from the page, this line throws, and the exception
            // reaches the try in queryDetail or queryPolicyDetailByNo.
            var engineNoValue = engineNo.Attributes["value"].Value;
            var frameNoValue = frameNo.Attributes["value"].Value;
            string url = "http://" + host + ":8000/prpall/business/selectRenewal.do?pageSize=50&pageNo=1";
            string content = "prpCrenewalVo.policyNo=&prpCrenewalVo.othFlag=&prpCrenewalVo.engineNo={0}&prpCrenewalVo.frameNo={1}&prpCrenewalVo.vinNo=&prpCrenewalVo.licenseNo=&prpCrenewalVo.licenseColorCode=&prpCrenewalVo.licenseType=&validateCodeInput=";
            content = string.Format(content, engineNoValue, frameNoValue);
            var c = new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded");
            string result = httpClient.PostAsync(url, c).Result.Content.ReadAsStringAsync().Result;
            return result;
        }

        /// <summary>
        /// Makes ten sequential requests and stores each raw response body in one object,
        /// serialized to JSON; one failed request abandons the whole detail.
        /// </summary>
        private string getPolicyDetail(string policyNo)
        {
            BaoDanInfo4RENREVIA baodaninfo = new BaoDanInfo4RENREVIA();
            baodaninfo.policyNo = getHeaderInfo(policyNo);
            baodaninfo.carInfo = getCarInfo(policyNo);
            baodaninfo.custName = getCustInfo(policyNo);
            baodaninfo.specialMemo = getSpecialMemo(policyNo);
            baodaninfo.getMoneyData = getMoneyData(policyNo);
            baodaninfo.totalInfo = getTotalInfo(policyNo);
            baodaninfo.detailInsurance = getDetailInsurance(policyNo);
            baodaninfo.jqxInfo = getJqxInfo(policyNo);
            baodaninfo.assistInfo = getAssistInfo(policyNo);
            // Must run after carInfo is filled, since it parses that HTML for the vehicle
            // identifiers.
            baodaninfo.xubaoInfo = getXubaoInfo(baodaninfo.carInfo);
          
            var json = JsonConvert.SerializeObject(baodaninfo);
            return json;
        }

        /// <summary>
        /// id is a zero-based index into policyNoList, the Tag of the table row; an id outside the
        /// list throws, since only getPolicyDetail is inside the try.
        /// </summary>
        private CatchResultData queryDetail(int id)
        {
            string result = null;
            try
            {
                result = getPolicyDetail(policyNoList[id]);
            }
            catch (Exception ex)
            {
                // Failures are not rethrown; the caller receives the message text in WebData
                // instead of JSON.
                result = "获取数据异常:" + ex.Message;
            }

            CatchResultData resultData = new CatchResultData();
            resultData.WebData = result;
            resultData.Html = "";
            // Numbers starting with "PDAA" map to "0" and all others to "1", so a number the list
            // labelled unknown ("-1") is reported here as "1".
            resultData.InsuranceType = (policyNoList[id].StartsWith("PDAA") ? "0" : "1");
            return resultData;
        }

        private CatchResultData queryPolicyDetailByNo(string policyNo)
        {
            string result = null;
            try
            {
                result = getPolicyDetail(policyNo);
            }
            catch (Exception ex)
            {
                result = "获取数据异常:" + ex.Message;
            }

            CatchResultData resultData = new CatchResultData();
            resultData.WebData = result;
            resultData.Html = "";
            resultData.InsuranceType = (policyNo.StartsWith("PDAA") ? "0" : "1");
            return resultData;
        }

        /// <summary>
        /// The portal's time value is milliseconds since 1970; appending "0000" multiplies by 10000
        /// to get ticks, so "1500" becomes 15000000 ticks, 1.5 seconds.
        /// </summary>
        private string GetDateTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // A non-numeric or fractional time string makes long.Parse throw.
            long lTime = long.Parse(timeStamp + "0000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow).ToString("yyyy/MM/dd");
        }

        private bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Builds the proposal result from two pages only, the car page and the insured-person
        /// page, and leaves Html unset.
        /// </summary>
        private CatchResultData queryApplyPolicyDetail(int id)
        {
            CatchResultData resultData = new CatchResultData();
            BaoDanInfo4RENREVIA bd = new BaoDanInfo4RENREVIA();
            bd.carInfo = queryApplyPolicyDetail(applyPolicyNoList[id]);
            bd.custName = getApplyCarMan(applyPolicyNoList[id]);
            resultData.WebData = JsonConvert.SerializeObject(bd);
            // Remarks carries the proposal number so the caller can tell which proposal the data
            // belongs to.
            resultData.Remarks = applyPolicyNoList[id];

            return resultData;
        }

        private string queryApplyPolicyDetail(string applyPolicyNo)
        {
            string url = "http://" + host + ":8000/prpall/business/showCitemCar.do?systemCode=&editType=SHOW_PROPOSAL&bizType=PROPOSAL&riskCode=DAA&minusFlag=&contractNo=&comCode=" + comCode + "&originQuery=&proposalNo=&bizNo=" + applyPolicyNo;
            string result = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return result;
        }

        private string getApplyCarMan(string applyPolicyNo)
        {
            string url = "http://" + host + ":8000/prpall/business/showCinsured.do?systemCode=&editType=SHOW_PROPOSAL&bizType=PROPOSAL&riskCode=DAA&minusFlag=&contractNo=&comCode=" + comCode + "&originQuery=&proposalNo=&rnd932=&bizNo=" + applyPolicyNo;
            string result = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return result;
        }

        /// <summary>
        /// Pages through pending proposals for the form's operate date, collecting proposal numbers
        /// only; totalPages is computed on page 1 and passed down the recursion.
        /// </summary>
        private void queryApplyPolicyNo(int page = 1, int totalPages = 1, bool relogin = true)
        {
            var contentPara = "comCode=&riskCode=DAA&prpCproposalVo.checkFlag=&prpCproposalVo.underWriteFlag=&prpCproposalVo.strStartDate=&prpCproposalVo.othFlag=" +
                "&prpCproposalVo.checkUpCode=&prpCproposalVo.operatorCode1=&prpCproposalVo.businessNature=&noNcheckFlag=0&jfcdURL=&prpallURL=&bizNoZ=&pageNo_=1&pageSize_=10" +
                "&scmIsOpen=&searchConditionSwitch=0&queryinterval=01&electronicPolicyFlag=1&queryMenuFlag=1&prpCproposalVo.proposalNo=&prpCproposalVo.policyNo=&prpCproposalVo.licenseNo=" +
                "&prpCproposalVo.vinNo=&prpCproposalVo.insuredCode=&prpCproposalVo.insuredName=&prpCproposalVo.contractNo=&prpCproposalVo.startDate=&prpCproposalVo.startDate2=" +
                "&prpCproposalVo.dmFlag=all&prpCproposalVo.underWriteFlag1=0&prpCproposalVo.underWriteFlag3=2&prpCproposalVo.underWriteFlag4=4&prpCproposalVo.underWriteFlag9=6" +
                "&prpCproposalVo.underWriteFlag5=9&prpCproposalVo.underWriteFlagC=&prpCproposalVo.underWriteFlagD=D&prpCproposalVo.underWriteFlagE=E&prpCproposalVo.brandName=" +
                "&prpCproposalVo.engineNo=&prpCproposalVo.frameNo=&prpCproposalVo.riskCode=DAA,DZA&prpCproposalVo.appliCode=&prpCproposalVo.apliName=&prpCproposalVo.makeCom=" +
                "&makeComDes=&prpCproposalVo.operatorCode=&operatorCodeDes=&prpCproposalVo.comCode=&comCodeDes=&prpCproposalVo.handlerCode=&handlerCodeDes=" +
                "&prpCproposalVo.handler1Code=&handler1CodeDes=&prpCproposalVo.endDate=&prpCproposalVo.endDate2=&prpCproposalVo.underWriteEndDate=&prpCproposalVo.underWriteEndDate2=" +
                "&prpCproposalVo.operateDate=" + parentForm.OperateTime + "&prpCproposalVo.operateDate2=" + parentForm.OperateTime;

            var content = new StringContent(contentPara, Encoding.UTF8, "application/x-www-form-urlencoded");
            string url = "http://" + host + ":8000/prpall/business/selectProposal.do?pageSize=50&pageNo=" + page;
            string html = httpClient.PostAsync(url, content).Result.Content.ReadAsStringAsync().Result;
            // Same expired-session handling as query: one re-login and one retry of the same page
            // with relogin false.
            if (html.Contains("username") && html.Contains("password"))
            {
                if (relogin && login())
                {
                    queryApplyPolicyNo(page, totalPages, false);
                }

                return;
            }

            if (!html.StartsWith("{"))
            {
                return;
            }

            JObject jo = JObject.Parse(html);
            if (jo["data"].Count() == 0)
            {
                return;
            }

            if (page == 1)
            {
                int totalRecords = (int)jo["totalRecords"];
                if (totalRecords > 150 )
                {
                    MessageBox.Show("当前保单数较多, 请耐心等待!", "提示");
                }

                // Later pages keep the value passed in, e.g. 101 records give 3 pages, and pages 2
                // and 3 reuse that 3.
                totalPages = (int)Math.Ceiling((double)totalRecords / 50);
            }

            int startIndex = (int)jo["startIndex"];

            foreach (var item in jo["data"])
            {
                string policyNo = item["proposalNo"].ToString();
                applyPolicyNoList.Add(policyNo);
            }

            // As in query, the reply's startIndex is taken as the current page number to decide
            // whether to fetch the next.
            if (startIndex < totalPages)
            {
                queryApplyPolicyNo(startIndex + 1, totalPages);
            }
        }

        private class PolcyItem
        {
            public string quotationNo { get; set; }
            public string policyNo { get; set; }
            public string insuranceTpye { get; set; }
        }

        /// <summary>
        /// Disposes the client and restores the captions ParentForm changed; the object needs
        /// InsCompInfo set again before further use.
        /// </summary>
        void ICatchPolicy.Close()
        {
            httpClient.Dispose();
            httpClient = null;
            parentForm.lbDatetime.Text = "录单时间";
            parentForm.table.ColumnModel.Columns[6].Text = "录单时间";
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
            return  queryPolicyDetailByNo(policyNo);
        }

        void ICatchPolicy.QueryPolicyList()
        {
            queryPolicy();
        }

        CatchResultData ICatchPolicy.SubmitApplyPolicy(int id)
        {
           return  queryApplyPolicyDetail(id);
        }

        /// <summary>
        /// Resets applyPolicyNoList before paging, so the returned count and the indexes
        /// SubmitApplyPolicy uses come only from this run.
        /// </summary>
        int ICatchPolicy.QueryApplyPolicy()
        {
            applyPolicyNoList = new List<string>();
            queryApplyPolicyNo();
            return applyPolicyNoList.Count;
        }
    }
}
