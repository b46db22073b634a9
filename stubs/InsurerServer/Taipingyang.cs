// Stands in for the insurers' web systems, written from the product's strategies: 太平洋 (client code "tpy"),
// the JSON interface under /ecar that Taipingyang.cs describes in its header.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace InsurerServer
{
    /// <summary>
    /// POST /ecar/auth/login {userCode, password, macAddress} sets the ECARSESSION cookie; the other calls answer
    /// {"resultCode":"401"} without it. Lists are paged by the client's pageSize, details found by number.
    /// </summary>
    public static class Taipingyang
    {
        private const string Code = "tpy";
        private const string SessionCookie = "ECARSESSION";
        private static readonly Sessions Sessions = new Sessions();

        public static Response Handle(Request request)
        {
            string path = request.Path;
            if (path == "/ecar/auth/login" && request.Method == "POST")
            {
                return Login(request.Json());
            }
            if (!path.StartsWith("/ecar/policy/") && !path.StartsWith("/ecar/proposal/"))
            {
                return null;
            }
            Account account = Sessions.Find(request.Cookie(SessionCookie));
            if (account == null)
            {
                return Answer("401", "未登录");
            }
            string no = request.Query["policyNo"] ?? "";
            Policy policy = Store.ByPolicyNo(account, no);
            switch (path)
            {
                case "/ecar/policy/queryList":
                    JObject query = request.Json();
                    return List(query, Store.Query(account, (string)query["licenseNo"], (string)query["insuredName"], (string)query["inputDate"], (string)query["inputDate"]), "policyNo", p => p.PolicyNo);
                case "/ecar/proposal/queryList":
                    JObject proposals = request.Json();
                    return List(proposals, Store.Proposals(account, (string)proposals["inputDate"]), "proposalNo", p => p.ProposalNo);
                case "/ecar/proposal/detail":
                    Policy proposal = Store.ByProposalNo(account, request.Query["proposalNo"] ?? "");
                    return proposal == null ? Answer("404", "投保单不存在") : Data(Basic(proposal), "proposal " + proposal.ProposalNo);
                case "/ecar/policy/basic":
                    return policy == null ? Answer("404", "保单不存在") : Data(Basic(policy), "basic " + no);
                case "/ecar/policy/vehicle":
                    return policy == null ? Answer("404", "保单不存在") : Data(new JObject()
                    {
                        { "licenseNo", policy.Plate }, { "engineNo", policy.EngineNo }, { "vin", policy.FrameNo }, { "ownerName", policy.Insured }, { "useNature", "家庭自用" }
                    }, "vehicle " + no);
                case "/ecar/policy/coverage":
                    return policy == null ? Answer("404", "保单不存在") : Data(new JArray(policy.Covers()), "coverage " + no);
                case "/ecar/policy/fee":
                    return policy == null ? Answer("404", "保单不存在") : Data(new JObject()
                    {
                        { "premium", policy.Premium }, { "vehicleTax", policy.Commercial ? 0m : 360m }, { "currency", "CNY" }
                    }, "fee " + no);
            }
            return null;
        }

        private static Response Login(JObject body)
        {
            Account account = Store.Login(Code, (string)body["userCode"], (string)body["password"]);
            if (account == null)
            {
                return Answer("1", "用户名或密码错误");
            }
            string mac = ((string)body["macAddress"] ?? "").Replace(':', '-').ToUpperInvariant();
            if (account.MacAddress != "" && mac != account.MacAddress.Replace(':', '-').ToUpperInvariant())
            {
                return Answer("2", "本机MAC地址未绑定该账号");
            }
            var response = Response.Json(new JObject() { { "resultCode", "0" }, { "message", "登录成功" } }, "logged in " + account.UserName);
            return response.SetCookie(SessionCookie, Sessions.Open(account));
        }

        private static Response List(JObject query, List<Policy> list, string numberName, Func<Policy, string> number)
        {
            int page = (int?)query["pageNo"] ?? 1;
            int size = (int?)query["pageSize"] ?? 20;
            var data = new JArray(Store.Page(list, page, size).Select(p => new JObject()
            {
                { numberName, number(p) }, { "licenseNo", p.Plate }, { "insuredName", p.Insured }, { "riskCode", p.Commercial ? "CAA" : "CZA" }, { "inputDate", p.Date }
            }));
            var json = new JObject() { { "resultCode", "0" }, { "total", list.Count }, { "pageNo", page }, { "pageSize", size }, { "data", data } };
            return Response.Json(json, "page " + page + ": " + data.Count + " of " + list.Count);
        }

        private static JObject Basic(Policy p)
        {
            return new JObject()
            {
                { "policyNo", p.PolicyNo }, { "proposalNo", p.ProposalNo }, { "riskCode", p.Commercial ? "CAA" : "CZA" }, { "insuredName", p.Insured },
                { "licenseNo", p.Plate }, { "inputDate", p.Date }, { "startDate", p.StartDate }, { "endDate", p.EndDate }, { "premium", p.Premium }
            };
        }

        private static Response Data(JToken data, string summary)
        {
            return Response.Json(new JObject() { { "resultCode", "0" }, { "data", data } }, summary);
        }

        private static Response Answer(string code, string message)
        {
            return Response.Json(new JObject() { { "resultCode", code }, { "message", message } }, code + " " + message);
        }
    }
}
