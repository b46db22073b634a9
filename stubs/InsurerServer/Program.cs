// Stands in for the insurers' web systems, written from the product's strategies: start-up, routing, the browser's home pages
// and the self-signed certificate of 人保's https port.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace InsurerServer
{
    /// <summary>
    /// InsurerServer.exe [policiesFile]: 人保 on https :8888 (CAS) and http :8000 (prpall, portal), 太平洋, 华海 and 太平
    /// on http :8091 (/ecar, /hhcar, /tpcar), and a home page at every address of stubs/data.json on this machine.
    /// </summary>
    public static class Program
    {
        private static readonly List<(int Port, string Path, string Name)> Homes = new List<(int, string, string)>();

        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            string policiesFile = args.Length > 0 ? Path.GetFullPath(args[0]) : Find(Path.Combine("stubs", "InsurerServer", "policies.json"));
            string dataFile = Find(Path.Combine("stubs", "data.json"));
            if (policiesFile == null || !File.Exists(policiesFile) || dataFile == null)
            {
                Console.Error.WriteLine("InsurerServer: policies.json or stubs/data.json not found (give the policies file as the first argument)");
                return 1;
            }
            Store.Load(policiesFile, dataFile);
            foreach (JToken detail in JObject.Parse(File.ReadAllText(dataFile, Encoding.UTF8))["companies"].SelectMany(c => c["channelList"]).SelectMany(ch => ch["detail"]))
            {
                Uri url;
                if (Uri.TryCreate((string)detail["compUrls"], UriKind.Absolute, out url) && (url.Host == "localhost" || url.Host == "127.0.0.1"))
                {
                    Homes.Add((url.Port, url.AbsolutePath, (string)detail["urlName"]));
                }
            }

            try
            {
                HttpServer.Start(8888, Certificate(), request => Renbao.Cas(request));
                HttpServer.Start(8000, null, request => Renbao.Prpall(request) ?? Home(8000, request));
                HttpServer.Start(8091, null, request => Taipingyang.Handle(request) ?? Huahai.Handle(request) ?? Taiping.Handle(request) ?? Home(8091, request));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("InsurerServer: " + ex.Message);
                return 1;
            }
            Console.WriteLine("InsurerServer: {0} policies and proposals of {1}, accounts of {2}", Store.Policies.Count, policiesFile, dataFile);
            Console.WriteLine("InsurerServer: 人保 https://localhost:8888/casserver/login and http://localhost:8000/prpall, 太平洋 /ecar, 华海 /hhcar, 太平 /tpcar on http://localhost:8091");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// The file at this relative path in the exe's folder or the nearest folder above it that has one.
        /// </summary>
        private static string Find(string relativePath)
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, relativePath);
                if (File.Exists(path))
                {
                    return path;
                }
            }
            return null;
        }

        /// <summary>
        /// A home page (a login form and two links), its policy list page and its help page for each address of data.json.
        /// </summary>
        private static Response Home(int port, Request request)
        {
            foreach (var home in Homes.Where(h => h.Port == port))
            {
                string dir = home.Path.Substring(0, home.Path.LastIndexOf('/') + 1);
                string links = "<p><a href=\"" + dir + "list.html\">保单查询</a> | <a href=\"" + dir + "help.html\" target=\"_blank\">操作帮助</a></p>";
                if (request.Path == home.Path)
                {
                    return Response.Html(Html.Page(home.Name, "<form action=\"" + dir + "list.html\" method=\"get\">\n"
                        + "<p>用户名 <input type=\"text\" name=\"username\"></p>\n<p>密码 <input type=\"password\" name=\"password\"></p>\n"
                        + "<p><input type=\"submit\" value=\"登录\"></p>\n</form>\n" + links), "home page");
                }
                if (request.Path == dir + "list.html")
                {
                    return Response.Html(Html.Page(home.Name + " - 保单查询", "<p>请先登录, 再按车牌号、被保险人或日期查询保单.</p>\n<p><a href=\"" + home.Path + "\">返回首页</a></p>"), "list page");
                }
                if (request.Path == dir + "help.html")
                {
                    return Response.Html(Html.Page(home.Name + " - 操作帮助", "<p>登录后可查询保单和投保单, 打开保单查看车辆、险别和保费.</p>"), "help page");
                }
            }
            return null;
        }

        /// <summary>
        /// The self-signed certificate for localhost, made once with openssl in the local application-data folder
        /// (the PKCS#12 file in SHA1/3DES, which Mono reads; not OpenSSL 3's default AES), and trusted in the current
        /// user's Mono store: Mono's HttpClient never asks ServicePointManager's validation callback, so the client
        /// connects only to a certificate it trusts.
        /// </summary>
        private static X509Certificate2 Certificate()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "InsurerServer");
            string pfx = Path.Combine(dir, "localhost.pfx");
            string pem = Path.Combine(dir, "localhost.pem");
            if (!File.Exists(pfx) || !File.Exists(pem))
            {
                Directory.CreateDirectory(dir);
                OpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost -addext subjectAltName=DNS:localhost,IP:127.0.0.1 -keyout key.pem -out localhost.pem");
                OpenSsl(dir, "pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -inkey key.pem -in localhost.pem -out localhost.pfx -passout pass:insurer");
                File.Delete(Path.Combine(dir, "key.pem"));
                Console.WriteLine("InsurerServer: made the certificate {0}", pfx);
            }

            // Mono's TLS (BoringSSL) looks trusted roots up by OpenSSL subject hash in ~/.config/.mono/new-certs/Trust.
            string trust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), ".mono", "new-certs", "Trust");
            string hash = OpenSsl(dir, "x509 -hash -noout -in localhost.pem").Trim();
            string text = File.ReadAllText(pem);
            for (int i = 0; ; i++)
            {
                string file = Path.Combine(trust, hash + "." + i);
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(trust);
                    File.WriteAllText(file, text);
                    Console.WriteLine("InsurerServer: trusted it for Mono in {0}", file);
                    break;
                }
                if (File.ReadAllText(file) == text)
                {
                    break;
                }
            }
            return new X509Certificate2(pfx, "insurer");
        }

        /// <summary>
        /// Runs openssl in the folder; its output.
        /// </summary>
        private static string OpenSsl(string dir, string arguments)
        {
            var start = new ProcessStartInfo("openssl", arguments) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new Exception("openssl " + arguments.Split(' ')[0] + " failed: " + error);
                }
                return output;
            }
        }
    }
}
