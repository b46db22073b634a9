// Stands in for the insurers' web systems, written from the product's strategies: accounts (stubs/data.json) and policies (policies.json).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace InsurerServer
{
    public class Account
    {
        public string ClientCode;
        public string UserName;
        public string Password;
        public string MacAddress;
    }

    /// <summary>
    /// A policy, or a proposal not yet issued (no policy number).
    /// </summary>
    public class Policy
    {
        public string Insurer;
        public string Account;
        public string PolicyNo = "";
        public string ProposalNo = "";
        public string Plate;
        public string Insured;
        /// <summary>
        /// yyyy-MM-dd: the operate (人保), input (太平洋), issue (华海) or sign (太平) date a query asks for.
        /// </summary>
        public string Date;
        /// <summary>
        /// 商业 (commercial) or 交强 (compulsory).
        /// </summary>
        public string Kind;
        public string EngineNo;
        public string FrameNo;
        public decimal Premium;
        /// <summary>
        /// In the file only: the entry stands for this many policies, "{n}" in its texts numbered 001, 002, ...
        /// </summary>
        public int Repeat;

        public bool Commercial
        {
            get { return Kind == "商业"; }
        }

        public string StartDate
        {
            get { return DateTime.ParseExact(Date, "yyyy-MM-dd", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyy-MM-dd"); }
        }

        public string EndDate
        {
            get { return DateTime.ParseExact(StartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture).AddYears(1).AddDays(-1).ToString("yyyy-MM-dd"); }
        }

        /// <summary>
        /// The covers: the compulsory one alone, or the usual commercial ones sharing the premium.
        /// </summary>
        public List<JObject> Covers()
        {
            if (!Commercial)
            {
                return new List<JObject>() { Cover("BZ", "机动车交通事故责任强制保险", 200000m, Premium) };
            }
            decimal damage = Math.Round(Premium * 0.6m, 2);
            return new List<JObject>()
            {
                Cover("A", "机动车损失保险", 150000m, damage),
                Cover("B", "第三者责任保险", 1000000m, Premium - damage)
            };
        }

        private static JObject Cover(string code, string name, decimal amount, decimal premium)
        {
            return new JObject() { { "kindCode", code }, { "kindName", name }, { "amount", amount }, { "premium", premium } };
        }
    }

    public static class Store
    {
        public static List<Account> Accounts = new List<Account>();
        public static List<Policy> Policies = new List<Policy>();

        public static void Load(string policiesFile, string dataFile)
        {
            JObject data = JObject.Parse(File.ReadAllText(dataFile, Encoding.UTF8));
            Accounts = data["companies"].SelectMany(c => c["channelList"]).SelectMany(ch => ch["detail"])
                .Select(d => new Account() { ClientCode = (string)d["clientCode"], UserName = (string)d["username"], Password = (string)d["password"], MacAddress = (string)d["macAddr"] ?? "" })
                .ToList();
            Policies = new List<Policy>();
            foreach (JObject entry in JObject.Parse(File.ReadAllText(policiesFile, Encoding.UTF8))["policies"])
            {
                int repeat = (int?)entry["repeat"] ?? 0;
                if (repeat == 0)
                {
                    Policies.Add(entry.ToObject<Policy>());
                }
                for (int n = 1; n <= repeat; n++)
                {
                    Policies.Add(JsonConvert.DeserializeObject<Policy>(entry.ToString().Replace("{n}", n.ToString("000"))));
                }
            }
        }

        /// <summary>
        /// The insurer's account with this user name and password, else null.
        /// </summary>
        public static Account Login(string insurer, string userName, string password)
        {
            return Accounts.FirstOrDefault(a => a.ClientCode == insurer && a.UserName == userName && a.Password == password);
        }

        /// <summary>
        /// The account's policies (issued ones) matching plate, insured and a date range; an empty value does not filter.
        /// </summary>
        public static List<Policy> Query(Account account, string plate, string insured, string from, string to)
        {
            return Of(account).Where(p => p.PolicyNo != "" && Matches(plate, p.Plate) && Matches(insured, p.Insured)
                && (string.IsNullOrEmpty(from) || string.CompareOrdinal(p.Date, from) >= 0)
                && (string.IsNullOrEmpty(to) || string.CompareOrdinal(p.Date, to) <= 0)).ToList();
        }

        /// <summary>
        /// The account's proposals not yet issued, of the date (or all).
        /// </summary>
        public static List<Policy> Proposals(Account account, string date)
        {
            return Of(account).Where(p => p.PolicyNo == "" && Matches(date, p.Date)).ToList();
        }

        public static Policy ByPolicyNo(Account account, string policyNo)
        {
            return Of(account).FirstOrDefault(p => p.PolicyNo != "" && p.PolicyNo == policyNo);
        }

        public static Policy ByProposalNo(Account account, string proposalNo)
        {
            return Of(account).FirstOrDefault(p => p.ProposalNo != "" && p.ProposalNo == proposalNo);
        }

        public static List<T> Page<T>(List<T> list, int page, int size)
        {
            return list.Skip((Math.Max(page, 1) - 1) * size).Take(size).ToList();
        }

        public static int Pages(int total, int size)
        {
            return (total + size - 1) / size;
        }

        private static IEnumerable<Policy> Of(Account account)
        {
            return Policies.Where(p => p.Insurer == account.ClientCode && p.Account == account.UserName);
        }

        private static bool Matches(string wanted, string value)
        {
            return string.IsNullOrEmpty(wanted) || wanted == value;
        }
    }
}
