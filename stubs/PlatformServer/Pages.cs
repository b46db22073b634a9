// Stand-in for the platform server, written from the product's callers: the portal pages, the Proxifier profile and the download.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    /// <summary>
    /// The GET addresses: /portal/zhushouLogin.do, /portal/taskCenter.do, /Proxifier/{CompCode}.ppx
    /// and /download/...; anything else is 404.
    /// </summary>
    public class Pages
    {
        private readonly JObject data;

        public Pages(JObject data)
        {
            this.data = data;
        }

        public Reply Get(string path, NameValueCollection query)
        {
            if (path == "/portal/zhushouLogin.do")
            {
                return LoginPage();
            }
            if (path == "/portal/taskCenter.do")
            {
                return TaskCenter(query["manNo"]);
            }
            if (path.StartsWith("/Proxifier/", StringComparison.Ordinal) && path.EndsWith(".ppx", StringComparison.Ordinal))
            {
                return Profile(Uri.UnescapeDataString(path.Substring(11, path.Length - 15)));
            }
            if (path.StartsWith("/download/", StringComparison.Ordinal) && path.Length > 10)
            {
                string name = Uri.UnescapeDataString(path.Substring(10));
                return Reply.Text(200, "Stand-in download " + name + ": the platform server here has no real update package.");
            }
            return Reply.Text(404, "Not found: " + path);
        }

        /// <summary>
        /// The platform page: each company opens with StartWeb and is set up with RightMenu.
        /// </summary>
        private Reply LoginPage()
        {
            var html = new StringBuilder();
            Begin(html, "保险应用服务平台");
            html.Append("<p>欢迎使用保险应用服务平台! 点击保险公司进入出单系统, 点击 \"设置\" 选择打开方式, 或进入抓单中心上传保单.</p>\n<ul>\n");
            foreach (JToken company in Companies())
            {
                string id = Encode((string)company["compId"]);
                string name = Encode((string)company["compName"]);
                html.AppendFormat("<li><a href=\"javascript:ClientObject.StartWeb({0})\">{1}</a> <a href=\"javascript:ClientObject.RightMenu('{0}')\">{1} 设置</a></li>\n", id, name);
            }
            html.Append("</ul>\n<p><a href=\"javascript:ClientObject.StartCatchPolicy()\">抓单中心</a></p>\n");
            return End(html, Companies().Count() + " companies");
        }

        /// <summary>
        /// One task waiting for a quote per company, for the given user.
        /// </summary>
        private Reply TaskCenter(string manNo)
        {
            var html = new StringBuilder();
            Begin(html, "任务中心");
            if (string.IsNullOrEmpty(manNo))
            {
                html.Append("<p>没有指定用户 (manNo), 请先登录.</p>\n");
                return End(html, "no manNo");
            }
            html.AppendFormat("<p>用户 {0} 的任务:</p>\n<table border=\"1\">\n<tr><th>任务编号</th><th>保险公司</th><th>状态</th><th>业务员</th></tr>\n", Encode(manNo));
            int count = 0;
            foreach (JToken company in Companies())
            {
                html.AppendFormat("<tr><td>RW{0:000}01</td><td>{1}</td><td>待报价</td><td>{2}</td></tr>\n",
                    (int)company["compId"], Encode((string)company["compName"]), Encode(manNo));
                count++;
            }
            html.Append("</table>\n");
            return End(html, count + " tasks for " + manNo);
        }

        /// <summary>
        /// A Proxifier profile with one proxy server for the insurers' systems; 404 for another customer.
        /// </summary>
        private Reply Profile(string compCode)
        {
            if (compCode != (string)data["customize"]["CompCode"])
            {
                return Reply.Text(404, "No Proxifier profile for " + compCode);
            }
            JToken detail = Companies().SelectMany(c => c["channelList"] ?? new JArray()).SelectMany(ch => ch["detail"] ?? new JArray())
                .FirstOrDefault(d => !string.IsNullOrEmpty((string)d["proxyIp"]) && !string.IsNullOrEmpty((string)d["port"]));
            string address = detail != null ? (string)detail["proxyIp"] : "localhost";
            string port = detail != null ? (string)detail["port"] : "3128";
            string platformHost = new Uri((string)data["customize"]["ServerUrl"]).Host;

            var profile = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                new XElement("ProxifierProfile", new XAttribute("version", "101"), new XAttribute("platform", "Windows"),
                    new XAttribute("product_id", "0"), new XAttribute("product_minver", "310"),
                    new XElement("Options", new XElement("Resolve", new XElement("ExclusionList", "%ComputerName%; localhost; *.local"))),
                    new XElement("ProxyList", new XElement("Proxy", new XAttribute("id", "100"), new XAttribute("type", "HTTPS"),
                        new XElement("Address", address), new XElement("Port", port))),
                    new XElement("RuleList",
                        Rule("平台服务器", new XElement("Targets", platformHost), null),
                        Rule(compCode + " 保险公司系统", new XElement("Applications", "InsuranceBrowser.exe; iexplore.exe"), "100"),
                        Rule("Default", null, null))));
            string xml = profile.Declaration + "\n" + profile.Root + "\n";
            return new Reply(200, "application/xml; charset=utf-8", Encoding.UTF8.GetBytes(xml), "profile, proxy " + address + ":" + port);
        }

        /// <summary>
        /// A rule sends matching connections to the proxy with the given id, or directly when it is null.
        /// </summary>
        private static XElement Rule(string name, XElement match, string proxyId)
        {
            return new XElement("Rule", new XAttribute("enabled", "true"), new XElement("Name", name), match,
                new XElement("Action", new XAttribute("type", proxyId == null ? "Direct" : "Proxy"), proxyId));
        }

        private JArray Companies()
        {
            return data["companies"] as JArray ?? new JArray();
        }

        private static string Encode(string text)
        {
            // Not WebUtility.HtmlEncode: Mono's turns every Chinese character into a numeric entity.
            return (text ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        }

        private static void Begin(StringBuilder html, string title)
        {
            html.AppendFormat("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\">\n<title>{0}</title>\n</head>\n<body>\n<h1>{0}</h1>\n", title);
        }

        private static Reply End(StringBuilder html, string summary)
        {
            html.Append("</body>\n</html>\n");
            return new Reply(200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(html.ToString()), summary);
        }
    }
}
