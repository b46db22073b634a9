// Stands in for the insurers' web systems, written from the product's strategies: 太平 (client code "tp"),
// the token JSON interface under /tpcar/api that Taiping.cs describes in its header.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace InsurerServer
{
    /// <summary>
    /// POST /tpcar/api/login (form username, password = MD5 hex of the password) gives a token; every other call needs
    /// it in the X-Token header and answers HTTP 401 {"code":401} without a valid one. Lists are 10 items a page.
    /// </summary>
    public static class Taiping
    {
        private const string Code = "tp";
        private const string Api = "/tpcar/api/";
        private const int PageSize = 10;
        private static readonly Sessions Sessions = new Sessions();

        public static Response Handle(Request request)
        {
            if (!request.Path.StartsWith(Api))
            {
                return null;
            }
            string[] parts = request.Path.Substring(Api.Length).Split('/');
            if (parts[0] == "login" && request.Method == "POST")
            {
                var form = request.Form(Encoding.UTF8);
                Account account = Store.Accounts.FirstOrDefault(a => a.ClientCode == Code && a.UserName == form["username"] && Md5(a.Password) == form["password"]);
                if (account == null)
                {
                    return Answer(1001, "用户名或密码错误");
                }
                return Response.Json(new JObject() { { "code", 0 }, { "token", Sessions.Open(account) } }, "logged in " + account.UserName);
            }
            Account user = Sessions.Find(request.Header("X-Token"));
            if (user == null)
            {
                Response response = Answer(401, "token失效");
                response.Status = 401;
                return response;
            }
            string date = request.Query["date"];
            if (parts[0] == "policies" && parts.Length == 1)
            {
                return List(request, Store.Query(user, request.Query["plate"], request.Query["insured"], date, date), p => new JObject()
                {
                    { "policyNo", p.PolicyNo }, { "plate", p.Plate }, { "insured", p.Insured }, { "kind", Kind(p) }, { "signDate", p.Date }
                });
            }
            if (parts[0] == "proposals" && parts.Length == 1)
            {
                return List(request, Store.Proposals(user, date), p => new JObject()
                {
                    { "proposalNo", p.ProposalNo }, { "plate", p.Plate }, { "insured", p.Insured }, { "kind", Kind(p) }, { "inputDate", p.Date }
                });
            }
            if (parts[0] == "proposal" && parts.Length == 2)
            {
                Policy proposal = Store.ByProposalNo(user, parts[1]);
                return proposal == null ? Answer(404, "投保单不存在") : Data(Main(proposal), "proposal " + parts[1]);
            }
            if (parts[0] == "policy" && parts.Length >= 2)
            {
                Policy policy = Store.ByPolicyNo(user, parts[1]);
                if (policy == null)
                {
                    return Answer(404, "保单不存在");
                }
                if (parts.Length == 3 && parts[2] == "items")
                {
                    return Data(new JArray(policy.Covers()), "items " + parts[1]);
                }
                return Data(Main(policy), "policy " + parts[1]);
            }
            return Answer(404, "接口不存在");
        }

        private static Response List(Request request, List<Policy> list, Func<Policy, JObject> item)
        {
            int page;
            page = int.TryParse(request.Query["page"], out page) && page > 0 ? page : 1;
            var items = new JArray(Store.Page(list, page, PageSize).Select(item));
            var json = new JObject() { { "code", 0 }, { "pages", Store.Pages(list.Count, PageSize) }, { "page", page }, { "total", list.Count }, { "items", items } };
            return Response.Json(json, "page " + page + ": " + items.Count + " of " + list.Count);
        }

        private static JObject Main(Policy p)
        {
            return new JObject()
            {
                { "policyNo", p.PolicyNo }, { "proposalNo", p.ProposalNo }, { "kind", Kind(p) }, { "signDate", p.Date },
                { "startDate", p.StartDate }, { "endDate", p.EndDate },
                { "vehicle", new JObject() { { "plate", p.Plate }, { "engineNo", p.EngineNo }, { "frameNo", p.FrameNo } } },
                { "insured", new JObject() { { "name", p.Insured } } },
                { "premium", p.Premium }
            };
        }

        private static string Kind(Policy p)
        {
            return p.Commercial ? "SY" : "BZ";
        }

        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        private static Response Data(JToken data, string summary)
        {
            return Response.Json(new JObject() { { "code", 0 }, { "data", data } }, summary);
        }

        private static Response Answer(int code, string message)
        {
            return Response.Json(new JObject() { { "code", code }, { "msg", message } }, code + " " + message);
        }
    }
}
