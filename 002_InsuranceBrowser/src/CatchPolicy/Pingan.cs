/*
 * Drives a logged-in session on the insurer's web portals through one HttpClient, whose handler
 * keeps the session cookies between requests, to list policies and fetch their detail pages. Login
 * gets an appId from the login page and a captcha image that the user types into a dialog. A
 * script in a local page loaded into the WebBrowser encrypts the password, and then the
 * credentials are posted. A chain of portal pages follows, ending with a system-transfer post
 * built from the hidden inputs of the last page. The role picked in the parent form's combobox
 * decides which role key and value go into the JSON search bodies. Search results fill the parent
 * form's table and, row for row, a list of voucher-number and digest-key pairs read from a
 * response header; the detail calls then look up those pairs by index. InsCompInfo and ParentForm
 * must be set before Login or QueryPolicyList; HTTP calls block on Result, and all WebBrowser and
 * control work goes through parentForm.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using HtmlAgilityPack;
using InsuranceBrowserLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using XPTable.Models;
using System.Drawing;
using InsuranceHelper;
namespace InsuranceBrowser.CatchPolicy
{
    /// <summary>
    /// Implements ICatchPolicy for the insurer's portal; one instance holds one portal session from
    /// construction until Close.
    /// </summary>
    public class Pingan : ICatchPolicy
    {
        /// <summary>
        /// Holds one captcha: the key and base64 image from the captcha request, plus the text the
        /// user typed, which login sends as "code" and "randCodeId".
        /// </summary>
        private class ImageCode
        {
            public string dataImg { get; set; }
            public string imageKey { get; set; }
            public string Result { get; set; }
        }
        /// <summary>
        /// One entry per table row added by query, kept at the same index as the row, so a row
        /// index can be used to look up the voucher number and digest key needed for the detail
        /// page.
        /// </summary>
        private class PolcyItem
        {
            public PolcyItem()
            {
            }
            public string VoucherNo { get; set; }
            public string DigestKey { get; set; }
            /// <summary>
            /// Same codes as PolicyItem.InsuranceType: "0" for commercial, "1" for compulsory, "-1"
            /// when the product name matches neither.
            /// </summary>
            public string insuranceTpye { get; set; }
        }
        /// <summary>
        /// 平安返回值
        /// </summary>
        enum ResultCode
        {
            success = 0,
            needLogin = 1,
        }
        #region 对象成员列表
        private List<PolicyItem> selectDataList = null;
        public Dictionary<string, string> RoleList { get; set; }
        /// <summary>
        /// 角色键值列表
        /// </summary>
        private Dictionary<string, string> roleValueList { get; set; }
        /// <summary>
        /// 角色下拉列表显示值
        /// </summary>
        private Dictionary<string, string> comboboxOneList = null;
        /// <summary>
        /// Supplies AccountInfo.UserName and AccountInfo.Password to login and isNeedValidateCode,
        /// so it must be set before any login.
        /// </summary>
        private InsuranceHelper.Database.InsCompInfo insCompInfo = null;
        InsuranceHelper.Database.InsCompInfo ICatchPolicy.InsCompInfo
        {
            get
            {
                return insCompInfo;
            }
            set
            {
                insCompInfo = value;
            }
        }
        /// <summary>
        /// Target of every Invoke, message box owner, and source of the role combobox, search
        /// inputs and result table.
        /// </summary>
        private CatchPolicyForm parentForm = null;
        CatchPolicyForm ICatchPolicy.ParentForm
        {
            set
            {
                parentForm = value;
            }
        }
        /// <summary>
        /// When null, QueryPolicyDetail treats id as an index into policyList; otherwise id indexes
        /// this list and the policy number is searched directly.
        /// </summary>
        private List<string> policyNoList = null;
        List<string> ICatchPolicy.PolicyNoList
        {
            set
            {
                policyNoList = value;
            }
        }
        /// <summary>
        /// Hosts the local page whose Encrypt script login calls; Navigate in the constructor is
        /// asynchronous, so the page must finish loading before the first login.
        /// </summary>
        public WebBrowser WebHelper = new WebBrowser();
        /// <summary>
        /// All requests share this client, so cookies set by the login chain carry over to
        /// searches; initHttpClient replaces it to start from an empty session.
        /// </summary>
        private HttpClient httpClient = null;
        /// <summary>
        /// Replaced by each requestValidateCode call, so login always sends the key of the last
        /// image fetched; stays null if no captcha was ever returned, and then empty strings are
        /// sent.
        /// </summary>
        private ImageCode imageCode = null;
        /// <summary>
        /// 回跳页面传回的deptCode参数
        /// </summary>
        private string departmentCode = "";
        /// <summary>
        /// Key of roleValueList chosen in the combobox, such as "agentCode"; queryParam and
        /// queryParamForApply use it as a JSON property name and look up its value.
        /// </summary>
        private string roleKey = "";
        /// <summary>
        /// Compared with the "code" field of the login response; codes not listed here leave login
        /// returning false without a message.
        /// </summary>
        private const string UserOrPasswordError = "WRONG_PASSWORD_OR_USERNAME";
        private const string Success="LOGIN_SUCCESS";
        private const string CodeError = "WRONG_IMAGE_CODE";
        /// <summary>
        /// Matched as a substring of the isNeedValidateCode response body, not as an exact code.
        /// </summary>
        private const string NeedCode = "EED_RAND_CODE";
        /// <summary>
        /// Used both as a property name in the digest header JSON and as a dictionary key in
        /// MoreInfo and applyPolicyList entries.
        /// </summary>
        private const string VoucherNo = "voucherNo";
        private const string DigestKey = "digestKey";
        /// <summary>
        /// Endpoint suffix cached by getQueryUrl; while it is empty, getQueryUrl tries the script
        /// download again on each call.
        /// </summary>
        private string queryUrl = "";
        /// <summary>
        /// 是否登录
        /// </summary>
        private bool isLogined = false;
        /// <summary>
        /// 查件中请求列表
        /// </summary>
        private List<PolcyItem> policyList = null;
        /// <summary>
        /// 核保申请列表
        /// </summary>
        private List<Dictionary<string, string>> applyPolicyList = null;
        #endregion

        #region 构造函数，login，requestValidateCode
        /// <summary>
        /// 构造函数
        /// </summary>
        public Pingan()
        {
            // Loads the local page that provides the Encrypt script used by login.
            WebHelper.Navigate(Application.StartupPath + "\\files\\pinganUM\\pinganUM.html");
            initHttpClient();
            // Process-wide setting that allows TLS 1.0 through 1.2 for every connection in the
            // application, not just this client.
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            // Process-wide callback that accepts a server certificate only when there are no
            // policy errors; see CheckValidationResult.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
        }

        /// <summary>
		/// 初始化HttpClient对像
		/// </summary>
		private void initHttpClient()
		{
			// Disposing the old client drops its cookies, so query gets a fresh session before it
			// logs in again.
			if (httpClient != null)
			{
				httpClient.Dispose();
				httpClient = null;
			}
			httpClient = new HttpClient();

			httpClient.DefaultRequestHeaders.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; WOW64; Trident/4.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E)");
            // After 30 seconds a pending request fails, and the blocking Result throws an
            // AggregateException to the caller.
            httpClient.Timeout = new TimeSpan(0,0,30);
		}
        /// <summary>
        /// Shows a captcha dialog first whenever the server supplies one, posts the encrypted
        /// credentials, and on success walks the portal pages in order so the session cookies are
        /// set before LoginAfter; returns false on cancel, bad credentials or an unknown code.
        /// </summary>
        private bool login()
        {
            bool status = false;
            if (!getValidateCode())
            {
                return false;
            }
            string url = "https://pacas-login.pingan.com.cn/cas/PA003/ICORE_PTS/auth.do";

            string password = "";
            //实际操作交由WEBBROWSER对像
            parentForm.Invoke(new Action(() =>
            {
                password = WebHelper.Document.InvokeScript("Encrypt", new object[] { insCompInfo.AccountInfo.Password }).ToString();
            }));

            // getAppId fetches the login page again here, so the appId posted is the current one.
            var dic = new Dictionary<string, string>{{"appId", getAppId()},
                                                    {"clientCallBack", ""},
                                                    {"code",  imageCode == null ? "" : imageCode.Result},
                                                    {"password",  password},
                                                    {"randCodeId", imageCode == null ? "" : imageCode.imageKey},
                                                    {"type",  ""},
                                                    {"username",  insCompInfo.AccountInfo.UserName}};
            FormUrlEncodedContent httpContent = new FormUrlEncodedContent(dic);
            string purge = httpClient.PostAsync(url, httpContent).Result.Content.ReadAsStringAsync().Result;

            // Throws if the body is not JSON; nothing here catches it.
            JObject postResult = JObject.Parse(purge);
            string resultCode = postResult["code"].ToString();
            switch (resultCode)
            {
                case UserOrPasswordError:
                    MessageBox.Show(parentForm, "登录失败: 账户或密码错误");
                    break;
                // A wrong captcha recurses, which fetches a new image and asks again until the
                // code is accepted, another code comes back or the user cancels.
                case CodeError:
                    status = login();
                    break;
                case Success:
                    // The content field holds the single sign-on address; requesting it and the
                    // pages after it in this order sets the cookies for the policy system, and
                    // only the last response is read.
                    string ssoLogin = postResult["content"].ToString();
                    httpClient.GetAsync(ssoLogin).Wait();

                    string main = "https://icore-pts.pingan.com.cn/ebusiness/frames/main.jsp";
                    httpClient.GetAsync(main).Wait();

                    string personalWorkbench = "https://icore-pts.pingan.com.cn/ebusiness/frames/personalWorkbench.jsp";
                    httpClient.GetAsync(personalWorkbench).Wait();

                    string main02 = "https://icore-pts.pingan.com.cn/ebusiness/frames/main_02.jsp";
                    httpClient.GetAsync(main02).Wait();

                    string center = "https://icore-pts.pingan.com.cn/ebusiness/auto/newness/toibcswriter.do?transmitId=apply";
                    var centerHtml = httpClient.GetAsync(center).Result.Content.ReadAsStringAsync().Result;
                    // The last page carries the hidden inputs that LoginAfter copies into the role
                    // list and the transfer form.
                    status = LoginAfter(centerHtml);
                    break;
            }
            return status;
        }
        /// <summary>
        /// 登录后的操作
        /// </summary>
        /// <param name="referrerHtml">请求来源页面</param>
        private bool LoginAfter(string referrerHtml)
        {
            try
            {
                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(referrerHtml);
                // Keeps the four role values under the same keys that initCbRole and the search
                // bodies use, so a selected key maps straight to its value.
                roleValueList = new Dictionary<string, string>{
                                                        {"inputById", doc.GetElementbyId("umCode").Attributes["value"].Value },
                                                        { "agentCode", doc.GetElementbyId("agentCode").Attributes["value"].Value },
                                                        {"partnerWorknetCode", doc.GetElementbyId("partnerWorkNetCode").Attributes["value"].Value },
                                                        { "dealerCodes", doc.GetElementbyId("dealerCodes").Attributes["value"].Value }
                                                        };
                departmentCode = doc.GetElementbyId("departmentCode").Attributes["value"].Value;
                // Copies every hidden field into the transfer post that opens the session on the
                // policy system; its response is not inspected.
                var dic = new Dictionary<string, string>{
                    {"agentCode", doc.GetElementbyId("agentCode").Attributes["value"].Value },
                    {"agentSalerNameText", doc.GetElementbyId("agentSalerNameText").Attributes["value"].Value },
                    {"brandDetail", doc.GetElementbyId("brandDetail").Attributes["value"].Value },
                    {"BrandDetailName", doc.GetElementbyId("BrandDetailName").Attributes["value"].Value },
                    {"brokerCode", doc.GetElementbyId("brokerCode").Attributes["value"].Value },
                    {"businessCertificateNumText", doc.GetElementbyId("businessCertificateNumText").Attributes["value"].Value },
                    {"businessSourceCode", doc.GetElementbyId("businessSourceCode").Attributes["value"].Value },
                    {"businessSourceDetailCode", doc.GetElementbyId("businessSourceDetailCode").Attributes["value"].Value },
                    {"channelSourceCode", doc.GetElementbyId("channelSourceCode").Attributes["value"].Value },
                    {"channelSourceDetailCode", doc.GetElementbyId("channelSourceDetailCode").Attributes["value"].Value },
                    {"cypherText", doc.GetElementbyId("cypherText").Attributes["value"].Value },
                    {"dataSource", doc.GetElementbyId("dataSource").Attributes["value"].Value },
                    {"dealerCodes", doc.GetElementbyId("dealerCodes").Attributes["value"].Value },
                    {"departmentCode", doc.GetElementbyId("departmentCode").Attributes["value"].Value },
                    {"departmentCodeList", doc.GetElementbyId("departmentCodeList").Attributes["value"].Value },
                    {"empBusinessCertificateNumText", doc.GetElementbyId("empBusinessCertificateNumText").Attributes["value"].Value },
                    {"isUseCyberArk", doc.GetElementbyId("isUseCyberArk").Attributes["value"].Value },
                    {"operablePartnerWorknetList", doc.GetElementbyId("operablePartnerWorknetList").Attributes["value"].Value },
                    {"partnerType", doc.GetElementbyId("partnerType").Attributes["value"].Value },
                    {"partnerWorkNetCode", doc.GetElementbyId("partnerWorkNetCode").Attributes["value"].Value },
                    {"relationQueryFlag", doc.GetElementbyId("relationQueryFlag").Attributes["value"].Value },
                    {"saleAgentCode", doc.GetElementbyId("saleAgentCode").Attributes["value"].Value },
                    {"saleAgentName", doc.GetElementbyId("saleAgentName").Attributes["value"].Value },
                    {"systemId", doc.GetElementbyId("systemId").Attributes["value"].Value },
                    {"timestamp", doc.GetElementbyId("timestamp").Attributes["value"].Value },
                    {"transferId", doc.GetElementbyId("transferId").Attributes["value"].Value },
                    {"transitSystemSource", doc.GetElementbyId("transitSystemSource").Attributes["value"].Value },
                    {"umCode", doc.GetElementbyId("umCode").Attributes["value"].Value },
                    {"userName", doc.GetElementbyId("userName").Attributes["value"].Value }
                };
                HttpRequestMessage hrm = new HttpRequestMessage();
                hrm.Method = HttpMethod.Post;
                hrm.Content = new FormUrlEncodedContent(dic);
                hrm.RequestUri = new Uri("https://icorepnbs.pingan.com.cn/icore_pnbs/do/usermanage/systemTransfer");
                // The referrer is set to the page the fields came from, as the browser flow would
                // send it.
                hrm.Headers.Referrer = new Uri("https://icore-pts.pingan.com.cn/ebusiness/auto/newness/toibcswriter.do?transmitId=apply");
                httpClient.SendAsync(hrm).Wait();
                
                // The combobox is filled only while it is empty, so a login after a session expiry
                // keeps the user's current role choice; Close clears the items again.
                if (parentForm.cbRole.Items.Count == 0)
                    parentForm.Invoke(new Action(initCbRole));
            }
            catch (Exception ex)
            {
                // The page text tells apart an account without role permission from any other
                // parse failure.
                if (referrerHtml.Contains("该账号没有设置UM角色权限信息"))
                {
                    MessageBox.Show("此账号没有权限, 请使用合作伙伴账号!");
                }
                else
                {
                    MessageBox.Show("登录失败: \r\nloginAfter" + ex.Message);
                }
                return false;
            }
            // Reached only after the transfer post, so QueryPolicyList logs in again until one
            // full login has succeeded.
            isLogined = true;
            return true;
        }
        /// <summary>
        /// 初始化角色下拉列表
        /// </summary>
        private void initCbRole()
        {
            parentForm.lbRole.Visible = parentForm.cbRole.Visible = true;
            comboboxOneList = new Dictionary<string, string>{
                                                        {"inputById", "录单人" },
                                                        {"agentCode", "代理人" },
                                                        {"partnerWorknetCode", "合作网点" },
                                                        { "dealerCodes", "车商" }
                                                        };
            var itemList = new Dictionary<string, string>();
            // LoginAfter always stores four keys, so this holds after login; an entry with an
            // empty value is left out. For example, if only agentCode and dealerCodes are filled,
            // the items are 代理人 then 车商.
            if (roleValueList.Count > 1)
            {
                foreach (var role in roleValueList)
                {
                    if (!string.IsNullOrEmpty( role.Value))
                    {
                        itemList.Add(role.Key, comboboxOneList[role.Key]);
                    }
                }
            }
            parentForm.cbRole.Items.AddRange(itemList.Select(role => new ComboxItem(role.Value, role.Key)).ToArray());
            // Removing first keeps the handler from being attached twice.
            parentForm.cbRole.SelectedIndexChanged -= CbRole_SelectedIndexChanged;
            parentForm.cbRole.SelectedIndexChanged += CbRole_SelectedIndexChanged;
            if (parentForm.cbRole.Items.Count > 0)
            {
                // Selecting the first item raises SelectedIndexChanged, which sets roleKey; with
                // no items roleKey stays empty and the search bodies get no role.
                parentForm.cbRole.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// 角色选项变化时更新内存中当前角色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbRole_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The item's Value is the role key, not its display text.
            roleKey = ((parentForm.cbRole.SelectedItem as InsuranceHelper.ComboxItem).Value);
        }
        /// <summary>
        /// 获取登录校验用的AppId
        /// </summary>
        /// <returns></returns>
        private string getAppId()
        {
            string url = "https://icore-pts.pingan.com.cn/ebusiness/login.do";
            string purge = httpClient.GetStringAsync(url).Result.ToString();
            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(purge);
            var appId = doc.DocumentNode.SelectSingleNode("//input[@name='appId']");
            if (appId == null)
            {
                return "";
            }
            return appId.Attributes["value"].Value;
        }
        /// <summary>
        /// 请求验证码图片
        /// </summary>
        /// <returns></returns>
        private byte[] requestValidateCode()
        {
            string url = "https://pacas-login.pingan.com.cn/cas/genRandCode?param=" + getTimeStamp();
            var appid = getAppId();
            var dic = new Dictionary<string, string> { { "appId", appid } };

            var httpContent = new FormUrlEncodedContent(dic);
            string purge = httpClient.PostAsync(url, httpContent).Result.Content.ReadAsStringAsync().Result;
            if (string.IsNullOrEmpty(purge))
            {
                return null;
            }
            JObject obj = JObject.Parse(purge);

            if(obj==null){
                return null;
            }
            imageCode = new ImageCode();
            imageCode.imageKey = obj["content"]["key"].ToString();
            imageCode.dataImg = obj["content"]["data"].ToString().Split(',')[1];

            return Convert.FromBase64String(imageCode.dataImg);
        }
        /// <summary>
        /// 是否需要验证码
        /// </summary>
        /// <returns></returns>
        private bool isNeedValidateCode()
        {
            string url = "https://pacas-login.pingan.com.cn/cas/PA003/ICORE_PTS/isNeedRandCode.do";

            var dic = new Dictionary<string, string> { { "appId", getAppId() }, { "userId", insCompInfo.AccountInfo.UserName } };
            var httpContent = new FormUrlEncodedContent(dic);
            string purge = this.httpClient.PostAsync(url, httpContent).Result.Content.ReadAsStringAsync().Result;

            if (purge.Contains(NeedCode))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 请求验证码数据并载入验证码窗体
        /// </summary>
        /// <returns></returns>
        private bool getValidateCode()
        {
            var bitmapdata = requestValidateCode();
            if (bitmapdata != null)
            {
                ValidateCodeForm fm = new ValidateCodeForm(bitmapdata);
                fm.Method = new Func<byte[]>(requestValidateCode);
                parentForm.Invoke(new Action(() => {
                    fm.ShowDialog();
                }));

                // The dialog has closed by now, since ShowDialog returns inside the synchronous
                // Invoke.
                if (fm.DialogResult == DialogResult.OK)
                {
                    imageCode.Result = fm.CodeResult;
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 查询条件
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        string queryParam(int page = 0)
        {
            var param = @"
{{
    'vehicleLicenceCode': '{0}',
    'queryDateBegin': '{1}',
    'queryDateEnd': '{2}',
    'vehicleFrameNo': '',
    'page': {3},
    'applicantType': '',
    'coinsuranceMark': '',
    'taskState': 'B5',
    'subTaskState': '',
    'applicantName': '{4}',
    'personnelAttribute': '2',
    'isProduct': 'isProduct',
    '{5}': '{6}',
    'departmentCode': '{7}',
    'lowDepartment': true,
    'applySeletemodel': '0'
}}";
            // The role value is taken only when a role is selected and its key exists in
            // roleValueList.
            string role = "";
            if (roleValueList != null && roleValueList.ContainsKey(roleKey))
            {
                role = roleValueList[roleKey];
            }
            else
            {
                param = null;
            }

            param = string.Format(param
                , Unicode.ToUnicode(parentForm.CarNo)
                , parentForm.OperateTime
                , parentForm.OperateTime
                , page
                , Unicode.ToUnicode(parentForm.Customer)
                , roleKey//inputById,agentCode等等
                , role
                , departmentCode
                );
            return param;
        }
        /// <summary>
        /// Builds the body for a search by number, with the policy number as voucherNo and the
        /// given role as the property; returns null when that role key is unknown.
        /// </summary>
        string queryParamForPolicy(string role, string pno)
        {
            var param = @"
{{
    'voucherType': '2',
    'voucherNo': '{0}',
    '{1}': '{2}',
    'departmentCode': '{3}',
    'lowDepartment': true,
    'applicantType': '',
    'coinsuranceMark': '',
    'applySeletemodel': '0'
}}
";
            string tmpRole = "";
            if (roleValueList != null && roleValueList.ContainsKey(role))
            {
                tmpRole = roleValueList[role];
            }
            else
            {
                return null;
            }

            param = string.Format(param
                , pno
                , role
                , tmpRole
                , departmentCode
                );
            return param;
        }
        /// <summary>
        /// 查询
        /// </summary>
        private void Query()
        {
            policyList = new List<PolcyItem>();
            query(1);
        }
        /// <summary>
        /// 查询
        /// </summary>
        private void query(int page = 1)
        {
            //url后缀会定时更新
            string url = "https://icorepnbs.pingan.com.cn/icore_pnbs/do" + getQueryUrl();
            string param = queryParam(page);
            StringContent content = new StringContent(param, Encoding.UTF8, "application/json");
            HttpResponseMessage result = httpClient.PostAsync(url, content).Result;
            string purge = result.Content.ReadAsStringAsync().Result;
            if (purge.Contains("pa18_umChangePwdUrl"))
            {
                initHttpClient();
                bool isLogin = login();
                if (isLogin)
                {
                    query(page);
                }
                return;
            }
            //获取列表
            JObject obj = null;
            try
            {
                obj = JObject.Parse(purge);
            }
            catch { }
            // A body that fails to parse or has an empty list ends the paging without an error.
            if (obj == null || obj["datalist"] == null || obj["datalist"].Count() == 0)
            {
                return;
            }
            //获取索引
            string peizhi = result.Headers.GetValues("x-iCore_fa-digest").First();
            JObject peizhiObj = JObject.Parse(peizhi);
            if (obj["datalist"].Count() == 0)
            {
                return;
            }

            int j = 0;
            foreach (var item in obj["datalist"])
            {
                PolicyItem selectData = new PolicyItem();
                selectData.CarNo = item["vehicleLicenceCode"].ToString();//车牌号
                selectData.Customer = item["insuredName"].ToString();//车主
                selectData.OperationTime = item["dateInput"].ToString();//投保时间
                string tpl = item["productName"].ToString();
                // "商" is tested first, so a product name containing both characters counts as
                // commercial.
                if (tpl.Contains("商"))
                {
                    selectData.InsuranceType = "0";
                    tpl = "商业";
                }
                else if (tpl.Contains("交"))
                {
                    selectData.InsuranceType = "1";
                    tpl = "交强";
                }
                else
                {
                    selectData.InsuranceType = "-1";
                    tpl = "未知";
                }
                selectData.PolicyNo = item["policyNo"].ToString();//保单号
                var moreInfo = new Dictionary<string, string>();
                moreInfo.Add(DigestKey, peizhiObj["datalist"][(int)j][VoucherNo][DigestKey].ToString());
                moreInfo.Add(VoucherNo, peizhiObj["datalist"][(int)j][VoucherNo]["val"].ToString());
                selectData.MoreInfo = moreInfo;
                parentForm.Invoke(new Action(() => {
                    // The row number is the count before adding plus one, and the Tag is the
                    // zero-based row index that later selects the policyList entry.
                    int index = parentForm.table.TableModel.Rows.Count + 1;
                    parentForm.table.TableModel.Rows.Add(new Row(new XPTable.Models.Cell[] { 
                        new Cell(index){Tag=index - 1}, 
                        new Cell(null, false),
                        new Cell(selectData.PolicyNo), //保单号
                        new Cell(selectData.CarNo),//车牌号
                        new Cell(selectData.Customer),//车主
                        new Cell(tpl),//险种
                        new Cell(selectData.OperationTime),//投保时间
                        new Cell("上传"){ForeColor=Color.SteelBlue, Editable=false},//操作
                        new Cell("")
                    }));
                }));
                policyList.Add(new PolcyItem()
                {
                    VoucherNo = peizhiObj["datalist"][(int)j][VoucherNo]["val"].ToString(),
                    DigestKey = peizhiObj["datalist"][(int)j][VoucherNo][DigestKey].ToString(),
                    insuranceTpye = selectData.InsuranceType
                });
                j++;
            }
            // Continues while pageIndex differs from pageSize; for example, pageSize 3 and
            // pageIndex 1 requests page 2, then page 3, where the two are equal and paging stops.
            if ((int)obj["pageSize"] != (int)obj["pageIndex"])
            {
                query((int)obj["pageIndex"]+1);
            }
        }
        /// <summary>
        /// 查询第二段前置参数
        /// </summary>
        /// <returns></returns>
        public string queryPolicyData(string VoucherNo, string DigestKey)
        {
            string url = "https://icorepnbs.pingan.com.cn/icore_pnbs/quotationDetail.tpl?voucherNo={0}&isFromCNBS=false&moduleType=detail&_u={1}";
            url = string.Format(url, VoucherNo, DigestKey);
            string purge = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
            return purge;
        }
        /// <summary>
        /// 根据保单号申请核保
        /// </summary>
        /// <param name="policyNo"></param>
        /// <returns></returns>
        private CatchResultData submit(string policyNo, string role)
        {
            CatchResultData result_data = new CatchResultData();
            //url后缀会定时更新
            string url = "https://icorepnbs.pingan.com.cn/icore_pnbs/do" + getQueryUrl();
            string param = "";
            param = queryParamForPolicy(role, policyNo);
            StringContent content = new StringContent(param, Encoding.UTF8, "application/json");
            HttpResponseMessage result = httpClient.PostAsync(url, content).Result;
            string purge = result.Content.ReadAsStringAsync().Result;
            if (purge.Contains("pa18_umChangePwdUrl"))
            {
                bool isLogin = login();
                if (isLogin)
                {
                    return submit(policyNo, role);
                }
                return null;
            }
            //获取列表
            JObject obj = null;
            try
            {
                obj = JObject.Parse(purge);
            }
            catch
            { }
            if (obj == null || obj["datalist"] == null || obj["datalist"].Count() == 0)
            {
                return null;
            }
            // Only the first entry of the list is used, together with entry 0 of the digest
            // header.
            string ProductName = obj["datalist"][0]["productName"].ToString();
            if (ProductName.Contains("商"))
            {
                result_data.InsuranceType = "0";
            }
            else if (ProductName.Contains("交"))
            {
                result_data.InsuranceType = "1";
            }
            else
            {
                result_data.InsuranceType = "-1";
            }
            //获取索引
            string peizhi = result.Headers.GetValues("x-iCore_fa-digest").First();
            JObject peizhiObj = JObject.Parse(peizhi);
            string digestKey = peizhiObj["datalist"][0][VoucherNo][DigestKey].ToString();
            string VoucherNo_ = peizhiObj["datalist"][0][VoucherNo]["val"].ToString();

            result_data.Html = queryPolicyData(VoucherNo_, digestKey);
            return result_data;
        }
        #endregion
        /// <summary>
        /// Milliseconds since the Unix epoch; one second after the epoch gives "1000".
        /// </summary>
        private string getTimeStamp()
        {
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
        }

        /// <summary>
        /// 查询一页保单
        /// </summary>
        void ICatchPolicy.QueryPolicyList()
        {
            if (!isLogined)
            {
                if (!login())
                {
                    return;
                }
            }

            Query();
        }
        /// <summary>
        /// 获取核保申请前请求数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CatchResultData ICatchPolicy.QueryPolicyDetail(int id)
        {
            CatchResultData result_data = new CatchResultData();
            if (policyNoList == null)
            {
                //从查询列表获取, 为全部上传
                string html = queryPolicyData(policyList[id].VoucherNo, policyList[id].DigestKey);
                result_data.Html = html;
                result_data.WebData = null;
                result_data.InsuranceType = policyList[id].insuranceTpye;
            }
            else
            {
                 result_data = null;
                 foreach (var item in roleValueList)
                 {
                     if (result_data == null && !string.IsNullOrEmpty(item.Value))
                     {
                         result_data = submit(policyNoList[id], item.Key);
                     }
                 }                
            }
            return result_data;
        }

        /// <summary>
        /// Accepts the certificate only when the platform reports no SSL policy errors.
        /// </summary>
        private bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }
        /// <summary>
        /// 登录
        /// </summary>
        /// <returns></returns>
        bool ICatchPolicy.Login()
        {
            return login();
        }
        /// <summary>
        /// 保单详细页
        /// </summary>
        /// <param name="policyNo"></param>
        /// <returns></returns>
        CatchResultData ICatchPolicy.QueryPolicyDetailByNo(string policyNo)
        {
            CatchResultData result_data = null; 
            foreach (var item in roleValueList)
            {
                if (result_data == null && !string.IsNullOrEmpty(item.Value))
                {
                    result_data = submit(policyNo,item.Key);
                }
            }
            return result_data;
        }
        /// <summary>
        /// 关闭和释放资源
        /// </summary>
        void ICatchPolicy.Close()
        {
            httpClient.Dispose();
            httpClient = null;
            parentForm.cbRole.Visible = false;
            parentForm.cbRole.Items.Clear();
            parentForm.lbRole.Visible = false;
            WebHelper.Dispose();
            WebHelper = null;
        }
        /// <summary>
        /// 查询申请核保的参数
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private string queryParamForApply(int page = 0)
        {
            var param = @"
{{
    'vehicleLicenceCode': '{0}',
    'queryDateBegin': '{1}',
    'queryDateEnd': '{2}',
    'vehicleFrameNo': '',
    'page': {3},
    'applicantType': '',
    'coinsuranceMark': '',
    'taskState': '',
    'subTaskState': '',
    'applicantName': '{4}',
    'personnelAttribute': '2',
    'isProduct': 'isProduct',
    '{5}': '{6}',
    'departmentCode': '{7}',
    'lowDepartment': true,
    'applySeletemodel': '0'
}}";
            string role = "";
            if (roleValueList != null && roleValueList.ContainsKey(roleKey))
            {
                role = roleValueList[roleKey];
            }
            else
            {
                param = null;
            }

            param = string.Format(param
                , Unicode.ToUnicode(parentForm.tbCarNo.Text.Trim())
                , parentForm.tbDatetime.Text.Trim()
                , parentForm.tbDatetime.Text.Trim()
                , page
                , Unicode.ToUnicode(parentForm.tbCustomer.Text.Trim())
                , roleKey//inputById,agentCode等等
                , role
                , departmentCode
                );
            return param;
        }

        /// <summary>
        /// id indexes applyPolicyList as filled by QueryApplyPolicy; the voucher number is also
        /// returned in Remarks.
        /// </summary>
        private CatchResultData queryApplyPolicyDetail(int id)
        { 
            CatchResultData result_data = new CatchResultData();
            string html = queryPolicyData(applyPolicyList[id][VoucherNo], applyPolicyList[id][DigestKey]);
            result_data.Html = html;
            result_data.Remarks = applyPolicyList[id][VoucherNo];
            return result_data;
        }
        /// <summary>
        /// Downloads the portal's script bundle and takes the text between "window.tokenConf=[{"
        /// and "}]", wraps it back in "[{" and "}]", and reads the first url. For example, a script
        /// holding tokenConf=[{"url":"/a"}] yields "/a". On any failure the error is swallowed and
        /// the empty cache is returned.
        /// </summary>
        private string getQueryUrl()
        {
            try
            {
                if (string.IsNullOrEmpty(queryUrl))
                {
                    string altMsg = "https://icorepnbs.pingan.com.cn/icore_pnbs/public/js/all-base.min.js";
                    string html = httpClient.GetAsync(altMsg).Result.Content.ReadAsStringAsync().Result;
                    // The lazy .*? does not cross newlines, so the whole tokenConf array must sit
                    // on one line of the script.
                    var m = match(html, "window\\.tokenConf=\\[\\{", "\\}\\]");

                    string str1 = "[{" + m[0].Value + "}]";
                    JArray ja = JArray.Parse(str1);
                    queryUrl = ja[0]["url"].ToString();
                }
            }
            catch (Exception)
            {
               
            }
            return queryUrl;
        }
        /// <summary>
        /// 正则
        /// </summary>
        /// <param name="str"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private MatchCollection match(string str, string start, string end)
        {
            Regex re = new Regex("(?<=" + start + ").*?(?=" + end + ")");
            return re.Matches(str);
        }

        /// <summary>
        /// 请求核保申请管理
        /// </summary>
        /// <param name="page"></param>
        private void queryApplyPolicyNo(int page = 1)
        {
            //url后缀会定时更新
            string url = "https://icorepnbs.pingan.com.cn/icore_pnbs/do" + getQueryUrl();
            string param = queryParamForApply(page);
            StringContent content = new StringContent(param, Encoding.UTF8, "application/json");
            HttpResponseMessage result = httpClient.PostAsync(url, content).Result;
            string purge = result.Content.ReadAsStringAsync().Result;
            if (purge.Contains("pa18_umChangePwdUrl"))
            {
                bool isLogin = login();
                if (isLogin)
                {
                    queryApplyPolicyNo(page);
                }
                return;
            }
            //获取列表
            JObject obj = null;
            try
            {
                obj = JObject.Parse(purge);
            }
            catch { }
            if (obj == null || obj["datalist"] == null || obj["datalist"].Count() == 0)
            {
                return;
            }
            //获取索引
            string peizhi = result.Headers.GetValues("x-iCore_fa-digest").First();
            JObject peizhiObj = JObject.Parse(peizhi);
            if (obj["datalist"].Count() == 0)
            {
                return;
            }

            int j = 0;
            foreach (var item in obj["datalist"])
            {
                var selectData = new PolicyItem();
                var moreInfo = new Dictionary<string, string>();
                string tmpKey = "";
                if (item["policyNo"] != null)
                {
                    tmpKey = item["policyNo"].ToString();//保单号
                }
                else
                {
                    tmpKey = item[VoucherNo].ToString();//投报单号
                }
                moreInfo.Add(DigestKey, peizhiObj["datalist"][(int)j][VoucherNo][DigestKey].ToString());
                moreInfo.Add(VoucherNo, peizhiObj["datalist"][(int)j][VoucherNo]["val"].ToString());
                applyPolicyList.Add(moreInfo);

                j++;
            }
            // Same paging rule as query: continues until pageIndex equals pageSize.
            if ((int)obj["pageSize"] != (int)obj["pageIndex"])
            {
                queryApplyPolicyNo((int)obj["pageIndex"] + 1);
            }
        }
        /// <summary>
        /// id is a zero-based index into the list built by the last QueryApplyPolicy call.
        /// </summary>
        CatchResultData ICatchPolicy.SubmitApplyPolicy(int id)
        {
            return queryApplyPolicyDetail(id);
        }

        /// <summary>
        /// 打开核保申请管理菜单，并获取保单列表
        /// </summary>
        int ICatchPolicy.QueryApplyPolicy()
        {
            applyPolicyList = new List<Dictionary<string, string>>();
            queryApplyPolicyNo(1);
            return applyPolicyList.Count();
        }
    }
}
