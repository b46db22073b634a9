// Stands in for the insurers' web systems, written from the product's strategies: 华海 (client code "hh"),
// the server-rendered pages under /hhcar that Huahai.cs describes in its header.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;

namespace InsurerServer
{
    /// <summary>
    /// /hhcar/login.jsp (also the browser's home page) with its one-time token; POST /hhcar/j_security_check sets
    /// the JSESSIONID cookie and redirects to main.do. Every other .do answers the login page without the session.
    /// Lists are 10 rows a page with a pager "共 N 条 第 x/y 页".
    /// </summary>
    public static class Huahai
    {
        private const string Code = "hh";
        private const string SessionCookie = "JSESSIONID";
        private const int PageSize = 10;
        private static readonly Sessions Sessions = new Sessions();

        public static Response Handle(Request request)
        {
            string path = request.Path;
            if (path == "/hhcar/login.jsp")
            {
                return LoginPage("", "login page");
            }
            if (path == "/hhcar/j_security_check" && request.Method == "POST")
            {
                NameValueCollection form = request.Form(Encoding.UTF8);
                if (!Sessions.UseTicket(form["token"]))
                {
                    return LoginPage("页面已过期, 请重新登录", "unknown token");
                }
                Account account = Store.Login(Code, form["j_username"], form["j_password"]);
                if (account == null)
                {
                    return LoginPage("用户名或密码错误", "wrong password for " + form["j_username"]);
                }
                return Response.Redirect("/hhcar/main.do", "logged in " + account.UserName).SetCookie(SessionCookie, Sessions.Open(account));
            }
            if (!path.StartsWith("/hhcar/") || !path.EndsWith(".do"))
            {
                return null;
            }
            Account user = Sessions.Find(request.Cookie(SessionCookie));
            if (user == null)
            {
                return LoginPage("", "no session: login page");
            }
            string policyNo = request.Query["policyNo"] ?? "";
            Policy policy = Store.ByPolicyNo(user, policyNo);
            switch (path)
            {
                case "/hhcar/main.do":
                    return Response.Html(Html.Page("华海车险系统", "<p>欢迎, " + Html.Encode(user.UserName) + "</p>\n<p><a href=\"/hhcar/policy/list.do\">保单查询</a> | <a href=\"/hhcar/proposal/list.do\">投保单查询</a></p>"), "main page");
                case "/hhcar/policy/list.do":
                    NameValueCollection form = request.Form(Encoding.UTF8);
                    return List(form, "保单查询", "policyList", new[] { "保单号", "车牌号", "被保险人", "险种", "出单日期" },
                        Store.Query(user, form["licenseNo"], form["insuredName"], form["issueDate"], form["issueDate"]), p => p.PolicyNo);
                case "/hhcar/proposal/list.do":
                    NameValueCollection proposals = request.Form(Encoding.UTF8);
                    return List(proposals, "投保单查询", "proposalList", new[] { "投保单号", "车牌号", "被保险人", "险种", "录入日期" },
                        Store.Proposals(user, proposals["inputDate"]), p => p.ProposalNo);
                case "/hhcar/proposal/view.do":
                    string proposalNo = request.Query["proposalNo"] ?? "";
                    Policy proposal = Store.ByProposalNo(user, proposalNo);
                    return proposal == null ? Error("投保单不存在", proposalNo) : Page("投保单", proposalNo, Main(proposal));
                case "/hhcar/policy/view.do":
                    return policy == null ? Error("保单不存在", policyNo) : Page("保单", policyNo, Main(policy));
                case "/hhcar/policy/vehicle.do":
                    return policy == null ? Error("保单不存在", policyNo) : Page("车辆信息", policyNo, Html.Table("vehicle", new[] { "车牌号", "发动机号", "车架号", "车主" },
                        new[] { new object[] { policy.Plate, policy.EngineNo, policy.FrameNo, policy.Insured } }));
                case "/hhcar/policy/kinds.do":
                    return policy == null ? Error("保单不存在", policyNo) : Page("险别", policyNo, Html.Table("kinds", new[] { "险别", "保额", "保费" },
                        policy.Covers().Select(c => new object[] { c["kindName"], c["amount"], c["premium"] })));
                case "/hhcar/policy/fee.do":
                    return policy == null ? Error("保单不存在", policyNo) : Page("保费", policyNo, Html.Table("fee", new[] { "保费合计", "车船税" },
                        new[] { new object[] { policy.Premium, policy.Commercial ? 0m : 360m } }));
            }
            return Response.NotFound(request);
        }

        private static Response LoginPage(string message, string summary)
        {
            string body = (message.Length > 0 ? "<div class=\"error\" id=\"errorMsg\">" + Html.Encode(message) + "</div>\n" : "")
                + "<form action=\"/hhcar/j_security_check\" method=\"post\">\n"
                + "<input type=\"hidden\" name=\"token\" value=\"" + Sessions.Ticket("") + "\">\n"
                + "<p>用户名 <input type=\"text\" name=\"j_username\"></p>\n"
                + "<p>密码 <input type=\"password\" name=\"j_password\"></p>\n"
                + "<p><input type=\"submit\" value=\"登录\"></p>\n</form>\n"
                + "<p><a href=\"/hhcar/main.do\">保单查询</a> | <a href=\"/hhcar/help.html\" target=\"_blank\">操作帮助</a></p>";
            return Response.Html(Html.Page("华海车险系统 - 登录", body), summary);
        }

        private static Response List(NameValueCollection form, string title, string tableId, string[] header, List<Policy> list, Func<Policy, string> number)
        {
            int page;
            page = int.TryParse(form["pageNo"], out page) && page > 0 ? page : 1;
            var rows = Store.Page(list, page, PageSize);
            string table = Html.Table(tableId, header, rows.Select(p => new object[] { number(p), p.Plate, p.Insured, p.Kind + "险", p.Date }));
            string pager = "<div class=\"pager\">共 " + list.Count + " 条 第 " + page + "/" + Math.Max(1, Store.Pages(list.Count, PageSize)) + " 页</div>";
            return Response.Html(Html.Page(title, table + pager), "page " + page + ": " + rows.Count + " of " + list.Count);
        }

        private static string Main(Policy p)
        {
            return Html.Table("main", new[] { "保单号", "投保单号", "险种", "被保险人", "车牌号", "出单日期", "起保日期", "终保日期", "保费" },
                new[] { new object[] { p.PolicyNo, p.ProposalNo, p.Kind + "险", p.Insured, p.Plate, p.Date, p.StartDate, p.EndDate, p.Premium } })
                + "<p>险种: <span id=\"riskName\">" + p.Kind + "险</span></p>";
        }

        private static Response Page(string title, string number, string body)
        {
            return Response.Html(Html.Page(title + " " + number, body), title + " " + number);
        }

        private static Response Error(string message, string number)
        {
            return Response.Html(Html.Page("提示", "<div class=\"error\" id=\"errorMsg\">" + message + "</div>"), message + " " + number);
        }
    }
}
