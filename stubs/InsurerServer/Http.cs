// Stands in for the insurers' web systems, written from the product's strategies: a small HTTP/HTTPS server and sessions.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace InsurerServer
{
    /// <summary>
    /// Unlike the insurers' real servers, this listens on loopback only, serves one request per TCP
    /// connection and closes each connection after the reply, with sessions kept in memory.
    /// HttpServer.Start starts an accept thread per address, and each connection runs Serve on the
    /// thread pool. Serve parses a Request, asks the handler for a Response and writes it; a null
    /// response gives 404 and an exception gives 500 with the stack trace. Html builds the pages
    /// the handlers return, and Sessions holds the logins and single-use tickets keyed by random
    /// GUIDs.
    /// </summary>
    public class Request
    {
        public string Method;
        public string Path;
        public NameValueCollection Query;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        /// <summary>
        /// The host name the client asked for, without the port.
        /// </summary>
        public string Host
        {
            get
            {
                string host = Header("Host");
                return host.Length == 0 ? "localhost" : host.Split(':')[0];
            }
        }

        public string Header(string name)
        {
            string value;
            return Headers.TryGetValue(name, out value) ? value : "";
        }

        /// <summary>
        /// Values come back as sent, with no quote stripping or unescaping, and the first cookie of
        /// that name wins.
        /// </summary>
        public string Cookie(string name)
        {
            foreach (string part in Header("Cookie").Split(';'))
            {
                string[] pair = part.Trim().Split(new[] { '=' }, 2);
                if (pair.Length == 2 && pair[0] == name)
                {
                    return pair[1];
                }
            }
            return null;
        }

        /// <summary>
        /// The URL-encoded form in the body; the escaped bytes are text in the given encoding.
        /// </summary>
        public NameValueCollection Form(Encoding encoding)
        {
            return HttpUtility.ParseQueryString(Encoding.ASCII.GetString(Body), encoding);
        }

        public JObject Json()
        {
            string text = Encoding.UTF8.GetString(Body).Trim();
            return text.StartsWith("{") ? JObject.Parse(text) : new JObject();
        }

        /// <summary>
        /// Reads one request (request line, headers, a Content-Length body); null if the client sent nothing.
        /// </summary>
        public static Request Read(Stream input, Stream output)
        {
            string line = ReadLine(input);
            if (string.IsNullOrEmpty(line))
            {
                return null;
            }
            string[] parts = line.Split(' ');
            var request = new Request() { Method = parts[0] };
            string target = parts.Length > 1 ? parts[1] : "/";
            int q = target.IndexOf('?');
            request.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
            request.Query = HttpUtility.ParseQueryString(q < 0 ? "" : target.Substring(q + 1), Encoding.UTF8);
            while ((line = ReadLine(input)).Length > 0)
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                {
                    request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
            }
            // Only a Content-Length body is read. A chunked body, which HTTP/1.1 servers must
            // accept, stays unread, and the request is handled with an empty body.
            int length;
            if (int.TryParse(request.Header("Content-Length"), out length) && length > 0)
            {
                if (request.Header("Expect").IndexOf("100-continue", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    byte[] proceed = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                    output.Write(proceed, 0, proceed.Length);
                    output.Flush();
                }
                request.Body = new byte[length];
                for (int read = 0, n; read < length; read += n)
                {
                    n = input.Read(request.Body, read, length - read);
                    if (n <= 0)
                    {
                        throw new IOException("body cut short");
                    }
                }
            }
            return request;
        }

        private static string ReadLine(Stream input)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = input.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                {
                    bytes.Add((byte)b);
                }
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }

    public class Response
    {
        public int Status = 200;
        public string ContentType = "text/html; charset=utf-8";
        public byte[] Body = new byte[0];
        public List<string> Headers = new List<string>();
        public string Summary = "";

        public static Response Html(string html, string summary)
        {
            return new Response() { Body = Encoding.UTF8.GetBytes(html), Summary = summary };
        }

        public static Response Json(JToken json, string summary)
        {
            return new Response() { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json.ToString(Formatting.None)), Summary = summary };
        }

        public static Response Redirect(string location, string summary)
        {
            var response = new Response() { Status = 302, Summary = summary };
            response.Headers.Add("Location: " + location);
            return response;
        }

        public static Response NotFound(Request request)
        {
            return new Response() { Status = 404, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes("Not found: " + request.Path), Summary = "not found" };
        }

        public Response SetCookie(string name, string value)
        {
            Headers.Add("Set-Cookie: " + name + "=" + value + "; Path=/; HttpOnly");
            return this;
        }

        public void Write(Stream output)
        {
            var head = new StringBuilder();
            // The reason phrase is the HttpStatusCode name, such as NotFound for 404, rather than
            // the usual wording; clients do not rely on it.
            head.Append("HTTP/1.1 ").Append(Status).Append(' ').Append(Status == 200 ? "OK" : ((HttpStatusCode)Status).ToString()).Append("\r\n");
            head.Append("Content-Type: ").Append(ContentType).Append("\r\n");
            head.Append("Content-Length: ").Append(Body.Length).Append("\r\n");
            // Every reply closes the connection, so keep-alive is never offered.
            head.Append("Connection: close\r\n");
            foreach (string header in Headers)
            {
                head.Append(header).Append("\r\n");
            }
            byte[] bytes = Encoding.UTF8.GetBytes(head.Append("\r\n").ToString());
            output.Write(bytes, 0, bytes.Length);
            output.Write(Body, 0, Body.Length);
            output.Flush();
        }
    }

    /// <summary>
    /// Listens on a port of this machine (IPv4 and IPv6 loopback), one request per connection,
    /// over TLS when a certificate is given; prints one line per request.
    /// </summary>
    public static class HttpServer
    {
        private static readonly object ConsoleLock = new object();

        public static void Start(int port, X509Certificate2 certificate, Func<Request, Response> handler)
        {
            foreach (IPAddress address in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
            {
                TcpListener listener;
                try
                {
                    // No ReuseAddress: Mono adds SO_REUSEPORT to it, and a second server would share the port silently.
                    listener = new TcpListener(address, port);
                    listener.Start();
                }
                catch (SocketException ex)
                {
                    if (address.Equals(IPAddress.Loopback))
                    {
                        throw new Exception("cannot listen on port " + port + ": " + ex.Message);
                    }
                    continue;
                }
                var thread = new Thread(() =>
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        ThreadPool.QueueUserWorkItem(_ => Serve(client, port, certificate, handler));
                    }
                });
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private static void Serve(TcpClient client, int port, X509Certificate2 certificate, Func<Request, Response> handler)
        {
            string scheme = certificate == null ? "http" : "https";
            try
            {
                using (client)
                {
                    Stream stream = client.GetStream();
                    if (certificate != null)
                    {
                        var ssl = new SslStream(stream, false);
                        // TLS 1.0 only, as the old system the client was written for (it asks for SSL 3 or TLS 1.0).
                        ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls, false);
                        scheme += " " + ssl.SslProtocol;
                        stream = ssl;
                    }
                    Request request = Request.Read(new BufferedStream(stream), stream);
                    if (request == null)
                    {
                        return;
                    }
                    Response response;
                    try
                    {
                        response = handler(request) ?? Response.NotFound(request);
                    }
                    catch (Exception ex)
                    {
                        response = new Response() { Status = 500, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(ex.ToString()), Summary = "error: " + ex.Message };
                    }
                    response.Write(stream);
                    stream.Close();
                    Log("{0} {1} :{2}{3} -> {4} {5}", scheme, request.Method, port, request.Path, response.Status, response.Summary);
                }
            }
            catch (Exception ex)
            {
                Log("{0} :{1} connection failed: {2}{3}", scheme, port, ex.Message, certificate == null ? "" : " (does the client trust the certificate?)");
            }
        }

        public static void Log(string format, params object[] args)
        {
            lock (ConsoleLock)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + string.Format(format, args));
            }
        }
    }

    /// <summary>
    /// An insurer's logged-in sessions (kept in memory: a restart drops them) and its one-time form tickets.
    /// </summary>
    public class Sessions
    {
        private readonly ConcurrentDictionary<string, Account> open = new ConcurrentDictionary<string, Account>();
        private readonly ConcurrentDictionary<string, bool> tickets = new ConcurrentDictionary<string, bool>();

        public string Open(Account account)
        {
            string id = Guid.NewGuid().ToString("N");
            open[id] = account;
            return id;
        }

        public Account Find(string id)
        {
            Account account;
            return id != null && open.TryGetValue(id, out account) ? account : null;
        }

        public string Ticket(string prefix)
        {
            string ticket = prefix + Guid.NewGuid().ToString("N");
            tickets[ticket] = true;
            return ticket;
        }

        public bool UseTicket(string ticket)
        {
            bool unused;
            return ticket != null && tickets.TryRemove(ticket, out unused);
        }
    }

    public static class Html
    {
        public static string Encode(object value)
        {
            // Only the markup characters: the Chinese text stays as it is (the clients look for it in the raw page).
            return Convert.ToString(value).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        public static string Page(string title, string body)
        {
            return "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + Encode(title) + "</title></head>\n<body>\n<h3>" + Encode(title) + "</h3>\n" + body + "\n</body></html>\n";
        }

        /// <summary>
        /// A table: a header row of th and one row of td per item.
        /// </summary>
        public static string Table(string id, string[] header, IEnumerable<object[]> rows)
        {
            var sb = new StringBuilder("<table id=\"" + id + "\" border=\"1\">\n<tr>");
            foreach (string th in header)
            {
                sb.Append("<th>").Append(Encode(th)).Append("</th>");
            }
            sb.Append("</tr>\n");
            foreach (object[] row in rows)
            {
                sb.Append("<tr>");
                foreach (object td in row)
                {
                    sb.Append("<td>").Append(Encode(td)).Append("</td>");
                }
                sb.Append("</tr>\n");
            }
            return sb.Append("</table>\n").ToString();
        }
    }
}
