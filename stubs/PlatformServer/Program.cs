// Stand-in for the platform server, written from the product's callers: start-up, listening and routing.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    /// <summary>
    /// PlatformServer.exe [dataFile] [storeFolder]: listens on the port of customize.ServerUrl and
    /// answers the SOAP service at that path and the portal, Proxifier and download addresses.
    /// </summary>
    public static class Program
    {
        private static string soapPath;
        private static SoapService soap;
        private static Pages pages;

        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            string dataFile = args.Length > 0 && args[0].Length > 0 ? Path.GetFullPath(args[0]) : FindDataFile();
            if (dataFile == null || !File.Exists(dataFile))
            {
                Console.Error.WriteLine("PlatformServer: data file not found (give it as the first argument)");
                return 1;
            }
            string storeFolder = Path.GetFullPath(args.Length > 1 && args[1].Length > 0 ? args[1] : Path.Combine(Path.GetTempPath(), "PlatformStore"));
            Directory.CreateDirectory(storeFolder);

            JObject data = JObject.Parse(File.ReadAllText(dataFile, Encoding.UTF8));
            var serverUrl = new Uri((string)data["customize"]["ServerUrl"]);
            soapPath = serverUrl.AbsolutePath;
            soap = new SoapService(data, storeFolder);
            pages = new Pages(data);

            HttpListener listener = StartListener(serverUrl.Port);
            if (listener == null)
            {
                return 1;
            }
            Console.WriteLine("PlatformServer: data {0}, store {1}", dataFile, storeFolder);
            Console.WriteLine("PlatformServer: listening on {0}, SOAP service at {1}", string.Join(" ", listener.Prefixes), soapPath);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        /// <summary>
        /// stubs/data.json in the exe's folder or the nearest folder above it that has one.
        /// </summary>
        private static string FindDataFile()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "stubs", "data.json");
                if (File.Exists(path))
                {
                    return path;
                }
            }
            return null;
        }

        /// <summary>
        /// Any host name first (the product also uses download.example), else localhost only.
        /// </summary>
        private static HttpListener StartListener(int port)
        {
            foreach (string[] hosts in new[] { new[] { "+" }, new[] { "localhost", "127.0.0.1" } })
            {
                var listener = new HttpListener();
                foreach (string host in hosts)
                {
                    listener.Prefixes.Add("http://" + host + ":" + port + "/");
                }
                try
                {
                    listener.Start();
                    return listener;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("PlatformServer: cannot listen on {0}: {1}", string.Join(" ", hosts), ex.Message);
                    listener.Close();
                }
            }
            return null;
        }

        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            string operation = "";
            Reply reply;
            try
            {
                if (request.HttpMethod == "POST" && string.Equals(path, soapPath, StringComparison.OrdinalIgnoreCase))
                {
                    reply = soap.Handle(request.InputStream, out operation);
                }
                else if (request.HttpMethod == "GET")
                {
                    reply = pages.Get(path, request.QueryString);
                }
                else
                {
                    reply = Reply.Text(404, "Not found: " + request.HttpMethod + " " + path);
                }
            }
            catch (Exception ex)
            {
                reply = Reply.Text(500, "Server error: " + ex.Message);
            }

            try
            {
                HttpListenerResponse response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
            }
            catch (Exception ex)
            {
                reply.Summary += " (not sent: " + ex.Message + ")";
            }
            Console.WriteLine("{0:HH:mm:ss} {1} {2}{3} -> {4} {5}", DateTime.Now, request.HttpMethod, request.Url.PathAndQuery,
                operation.Length > 0 ? " [" + operation + "]" : "", reply.Status, reply.Summary);
        }
    }

    /// <summary>
    /// One answer: status, content type, body and a short summary for the log line.
    /// </summary>
    public class Reply
    {
        public int Status;
        public string ContentType;
        public byte[] Body;
        public string Summary;

        public Reply(int status, string contentType, byte[] body, string summary)
        {
            Status = status;
            ContentType = contentType;
            Body = body;
            Summary = summary;
        }

        public static Reply Text(int status, string text)
        {
            return new Reply(status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text), text);
        }
    }
}
