// Stands in for the insurers' web systems, written from the product's strategies: 人保 (client code "zbtf"),
// its CAS login on https :8888 and its prpall pages on http :8000, as Renbao.cs uses them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace InsurerServer
{
    /// <summary>
    /// GET/POST /casserver/login (https): the login page with the one-time "lt"; a POST with username, password
    /// and lt either shows the page again with 用户名或密码错误 or sets the session cookie (for every port of
    /// the host) and redirects to the portal. /prpall/business/*.do (http): without the session they answer
    /// the login page; selectPolicy.do, selectProposal.do and selectRenewal.do answer paged JSON
    /// ({totalRecords, startIndex = the page, data}), the other pages HTML found by bizNo.
    /// </summary>
    public static class Renbao
    {
        private const string Code = "zbtf";
        private const string ComCode = "51010907";
        private const string SessionCookie = "PICCSESSION";
        private const string Business = "/prpall/business/";
        private static readonly Sessions Sessions = new Sessions();

        public static Response Cas(Request request)
        {
            if (request.Path != "/casserver/login")
            {
                return null;
            }
            if (request.Method != "POST")
            {
                return LoginPage("", "login page");
            }
            NameValueCollection form = request.Form(Encoding.UTF8);
            if (!Sessions.UseTicket(form["lt"]))
            {
                return LoginPage("登录页面已过期, 请重新登录", "unknown lt");
            }
            Account account = Store.Login(Code, form["username"], form["password"]);
            if (account == null)
            {
                return LoginPage("用户名或密码错误", "wrong password for " + form["username"]);
            }
            return Response.Redirect("http://" + request.Host + ":8000/portal/index.jsp", "logged in " + account.UserName)
                .SetCookie(SessionCookie, Sessions.Open(account));
        }

        private static Response LoginPage(string message, string summary)
        {
            string body = "<form id=\"fm1\" method=\"post\" action=\"/casserver/login\">\n"
                + (message.Length > 0 ? "<div id=\"msg\" class=\"errors\">" + Html.Encode(message) + "</div>\n" : "")
                + "<p>用户名 <input id=\"username\" name=\"username\" type=\"text\"></p>\n"
                + "<p>密码 <input id=\"password\" name=\"password\" type=\"password\"></p>\n"
                + "<input type=\"hidden\" name=\"lt\" value=\"" + Sessions.Ticket("LT-") + "\">\n"
                + "<input type=\"hidden\" name=\"_eventId\" value=\"submit\">\n"
                + "<input type=\"submit\" name=\"button\" value=\"登录\">\n</form>";
            return Response.Html(Html.Page("中国人保 统一身份认证", body), summary);
        }

        public static Response Prpall(Request request)
        {
            if (!request.Path.StartsWith(Business))
            {
                return null;
            }
            Account account = Sessions.Find(request.Cookie(SessionCookie));
            if (account == null)
            {
                return LoginPage("", "no session: login page");
            }
            string page = request.Path.Substring(Business.Length);
            if (page == "preparePolicyQueryCode.do")
            {
                return Response.Html(Html.Page("保单查询", "<form name=\"fm\" method=\"post\" action=\"selectPolicy.do\">\n"
                    + "<input type=\"hidden\" id=\"comCode\" name=\"comCode\" value=\"" + ComCode + "\">\n"
                    + "车牌号 <input name=\"prpCpolicyVo.licenseNo\"> 被保险人 <input name=\"prpCpolicyVo.insuredName\"> 操作日期 <input name=\"prpCpolicyVo.operateDate\">\n</form>"), "comCode " + ComCode);
            }
            if (page == "selectPolicy.do")
            {
                // The client escapes the Chinese values in GB2312.
                NameValueCollection form = request.Form(Encoding.GetEncoding("gb2312"));
                var list = Store.Query(account, form["prpCpolicyVo.licenseNo"], form["prpCpolicyVo.insuredName"], form["prpCpolicyVo.operateDate"], form["prpCpolicyVo.operateDate2"]);
                return Paged(request, list, p => Row(p, "policyNo", p.PolicyNo));
            }
            if (page == "selectProposal.do")
            {
                var list = Store.Proposals(account, request.Form(Encoding.UTF8)["prpCproposalVo.operateDate"]);
                return Paged(request, list, p => Row(p, "proposalNo", p.ProposalNo));
            }
            if (page == "selectRenewal.do")
            {
                NameValueCollection form = request.Form(Encoding.UTF8);
                var list = Store.Query(account, "", "", "", "").Where(p => p.EngineNo == form["prpCrenewalVo.engineNo"] && p.FrameNo == form["prpCrenewalVo.frameNo"]).ToList();
                return Paged(request, list, p =>
                {
                    JObject row = Row(p, "policyNo", p.PolicyNo);
                    row["endDate"] = new JObject() { { "time", Time(p.EndDate) } };
                    return row;
                });
            }
            return Detail(request, account, page);
        }

        private static JObject Row(Policy p, string numberName, string number)
        {
            return new JObject()
            {
                { numberName, number },
                { "insuredName", p.Insured },
                { "licenseNo", p.Plate },
                { "riskCode", p.Commercial ? "DAA" : "DZA" },
                { "operateDate", new JObject() { { "time", Time(p.Date) } } }
            };
        }

        /// <summary>
        /// Milliseconds since 1970 of the date's local midnight, as the Java system sends dates.
        /// </summary>
        private static long Time(string date)
        {
            DateTime local = DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            return (long)(local.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        private static Response Paged(Request request, List<Policy> list, Func<Policy, JObject> row)
        {
            int page, size;
            page = int.TryParse(request.Query["pageNo"], out page) && page > 0 ? page : 1;
            size = int.TryParse(request.Query["pageSize"], out size) && size > 0 ? size : 10;
            var data = new JArray(Store.Page(list, page, size).Select(row));
            var json = new JObject() { { "totalRecords", list.Count }, { "startIndex", page }, { "pageSize", size }, { "data", data } };
            return Response.Json(json, "page " + page + ": " + data.Count + " of " + list.Count);
        }

        /// <summary>
        /// A policy's (or with editType=SHOW_PROPOSAL a proposal's) page, found by bizNo.
        /// </summary>
        private static Response Detail(Request request, Account account, string page)
        {
            string bizNo = request.Query["bizNo"] ?? "";
            bool proposal = request.Query["editType"] == "SHOW_PROPOSAL";
            Policy p = proposal ? Store.ByProposalNo(account, bizNo) : Store.ByPolicyNo(account, bizNo);
            if (p == null)
            {
                return Response.Html(Html.Page("提示", "<div class=\"errors\">" + (proposal ? "投保单" : "保单") + "不存在: " + Html.Encode(bizNo) + "</div>"), "not found " + bizNo);
            }
            string title, body;
            switch (page)
            {
                case "browsePolicyNo.do":
                    title = "保单信息";
                    body = Inputs("保单号", "prpCmain.policyNo", p.PolicyNo, "投保单号", "prpCmain.proposalNo", p.ProposalNo, "险种", "prpCmain.riskCode", p.Commercial ? "DAA" : "DZA",
                        "归属机构", "prpCmain.comCode", ComCode, "签单日期", "prpCmain.operateDate", p.Date, "起保日期", "prpCmain.startDate", p.StartDate, "终保日期", "prpCmain.endDate", p.EndDate);
                    break;
                case "showCitemCar.do":
                    title = "车辆信息";
                    body = Inputs("车牌号", "prpCitemCar.licenseNo", p.Plate, "发动机号", "prpCitemCar.engineNo", p.EngineNo, "车架号", "prpCitemCar.frameNo", p.FrameNo,
                        "VIN码", "prpCitemCar.vinNo", p.FrameNo, "使用性质", "prpCitemCar.useNatureCode", "非营业个人");
                    break;
                case "showCinsured.do":
                    title = "关系人";
                    body = Inputs("投保人", "prpCinsureds[0].insuredName", p.Insured, "被保险人", "prpCinsureds[1].insuredName", p.Insured, "车主", "prpCitemCar.carOwner", p.Insured);
                    break;
                case "showCengage.do":
                    title = "特别约定";
                    body = "<textarea id=\"prpCengage.clauses\" name=\"prpCengage.clauses\">本保单无特别约定。</textarea>";
                    break;
                case "showCplan.do":
                    title = "缴费计划";
                    body = Inputs("期次", "prpCplans[0].payNo", "1", "应缴日期", "prpCplans[0].planDate", p.Date, "应缴保费", "prpCplans[0].planFee", p.Premium.ToString("0.00"));
                    break;
                case "showCmainTotal.do":
                    title = "保费合计";
                    body = Inputs("币别", "prpCmain.currency", "CNY", "总保费", "prpCmain.sumPremium", p.Premium.ToString("0.00"));
                    break;
                case "showCitemKind.do":
                    title = "商业险险别";
                    body = Html.Table("prpCitemKinds", new[] { "险别代码", "险别名称", "保额", "保费" },
                        p.Commercial ? p.Covers().Select(c => new object[] { c["kindCode"], c["kindName"], c["amount"], c["premium"] }) : new object[0][]);
                    break;
                case "showCitemKindCI.do":
                    title = "交强险";
                    body = p.Commercial ? "<p>未投保交强险</p>" : Inputs("责任限额", "prpCitemKindCI.amount", "200000", "保费", "prpCitemKindCI.premium", p.Premium.ToString("0.00"), "车船税", "prpCcarshipTax.sumPayTax", "360.00");
                    break;
                case "showAnciInfo.do":
                    title = "辅助信息";
                    body = Inputs("业务来源", "prpCmain.businessNature", "直销业务", "出单机构", "prpCmain.makeCom", ComCode, "经办人", "prpCmain.handlerCode", account.UserName);
                    break;
                default:
                    return Response.NotFound(request);
            }
            return Response.Html(Html.Page(title, body), title + " " + bizNo);
        }

        /// <summary>
        /// Read-only inputs from (label, id, value) triples.
        /// </summary>
        private static string Inputs(params string[] triples)
        {
            var sb = new StringBuilder();
            for (int i = 0; i + 2 < triples.Length; i += 3)
            {
                sb.AppendFormat("<p>{0} <input type=\"text\" id=\"{1}\" name=\"{1}\" value=\"{2}\" readonly></p>\n", Html.Encode(triples[i]), triples[i + 1], Html.Encode(triples[i + 2]));
            }
            return sb.ToString();
        }
    }
}
