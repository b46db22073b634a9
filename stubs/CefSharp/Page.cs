// Stand-in for CefSharp (Chromium), which cannot run here: fetches a page and reads its title, text and links.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace CefSharp
{
    /// <summary>
    /// Unlike Chromium under CefSharp, which renders pages and runs their scripts, this fetches one
    /// URL with WebRequest and reads the title, text and links from the raw HTML alone, so anything
    /// a script would add is missing. Fetch creates the Page, and Read sorts the response into a
    /// page or a download by its MIME type and Content-Disposition. Parse, through AppendText and
    /// Clean, then fills the text and the link list. Errors never reach the caller: Fetch turns
    /// them into a page with status 0 whose text names the URL and the message.
    /// </summary>
    internal sealed class PageLink
    {
        public string Text;
        public string Href;
        public string Url;
        public string Target;
    }

    /// <summary>
    /// One response: either a page (title, text, links, source) or a download (bytes and a file name).
    /// </summary>
    internal sealed class Page
    {
        /// <summary>
        /// This fixed string is sent on every request in place of the embedded Chromium's own user
        /// agent string.
        /// </summary>
        private const string UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/57.0.2987.133 Safari/537.36";
        private static readonly Regex Charset = new Regex(@"charset\s*=\s*[""']?\s*([\w\-.:]+)", RegexOptions.IgnoreCase);
        private static readonly Regex MetaCharset = new Regex(@"<meta[^>]+charset\s*=\s*[""']?\s*([\w\-.:]+)", RegexOptions.IgnoreCase);
        private static readonly Regex Spaces = new Regex(@"[ \t\r\n\f\u00a0]+");
        private static readonly HashSet<string> Skipped = new HashSet<string> { "head", "title", "script", "style", "noscript", "template" };
        private static readonly HashSet<string> Blocks = new HashSet<string>
        {
            "address", "article", "blockquote", "br", "dd", "div", "dl", "dt", "fieldset", "footer", "form", "h1", "h2",
            "h3", "h4", "h5", "h6", "header", "hr", "li", "nav", "ol", "p", "pre", "section", "table", "tr", "ul"
        };

        public string Url;
        public int StatusCode;
        public string MimeType = "";
        public byte[] Body = new byte[0];
        public bool IsDownload;
        public string FileName;
        public string Html = "";
        public string Title;
        public string Text = "";
        public List<PageLink> Links = new List<PageLink>();

        /// <summary>
        /// Fetches url through WebRequest.DefaultWebProxy with the shared cookies; never throws: a
        /// failure becomes a page that shows the error.
        /// </summary>
        public static Page Fetch(string url, bool ignoreCache)
        {
            var page = new Page { Url = url, Title = url };
            if (url == "about:blank")
            {
                return page;
            }
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Proxy = WebRequest.DefaultWebProxy;
                var http = request as HttpWebRequest;
                if (http != null)
                {
                    http.CookieContainer = Cef.Cookies;
                    http.AllowAutoRedirect = true;
                    http.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    http.UserAgent = UserAgent;
                    http.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                    if (ignoreCache)
                    {
                        http.Headers[HttpRequestHeader.CacheControl] = "no-cache";
                    }
                    if (Cef.Settings != null && !string.IsNullOrEmpty(Cef.Settings.Locale))
                    {
                        http.Headers[HttpRequestHeader.AcceptLanguage] = Cef.Settings.Locale;
                    }
                }
                WebResponse response;
                try
                {
                    response = request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    response = ex.Response;
                }
                using (response)
                {
                    page.Read(response);
                }
            }
            catch (Exception ex)
            {
                page.StatusCode = 0;
                page.Text = "This page could not be loaded.\r\n\r\n" + url + "\r\n" + ex.Message;
            }
            return page;
        }

        private void Read(WebResponse response)
        {
            Url = response.ResponseUri.AbsoluteUri;
            Title = Url;
            var http = response as HttpWebResponse;
            StatusCode = http != null ? (int)http.StatusCode : 200;
            string contentType = response.ContentType ?? "";
            MimeType = contentType.Split(';')[0].Trim().ToLowerInvariant();
            if (http == null && (MimeType == "" || MimeType == "application/octet-stream"))
            {
                string extension = Path.GetExtension(response.ResponseUri.LocalPath).ToLowerInvariant();
                MimeType = extension == ".htm" || extension == ".html" ? "text/html" : extension == ".txt" ? "text/plain" : MimeType;
            }
            using (Stream stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                Body = memory.ToArray();
            }
            string disposition = response.Headers["Content-Disposition"] ?? "";
            bool pageType = MimeType == "" || MimeType.StartsWith("text/") || MimeType.EndsWith("xml") || MimeType == "application/json" || MimeType == "application/javascript";
            if (!pageType || disposition.IndexOf("attachment", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                IsDownload = true;
                FileName = FileNameOf(disposition) ?? Path.GetFileName(Uri.UnescapeDataString(response.ResponseUri.AbsolutePath));
                FileName = string.IsNullOrEmpty(FileName) ? "download" : FileName;
                return;
            }
            Html = FindEncoding(contentType, Body).GetString(Body).TrimStart('\uFEFF');
            if (MimeType == "text/html" || MimeType == "application/xhtml+xml" || MimeType == "")
            {
                Parse();
            }
            else
            {
                Text = Html;
            }
        }

        private void Parse()
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(Html);
            HtmlNode titleNode = doc.DocumentNode.SelectSingleNode("//title");
            string title = titleNode == null ? "" : Clean(titleNode.InnerText);
            Title = title.Length > 0 ? title : Url;
            var baseUri = new Uri(Url);
            HtmlNode baseNode = doc.DocumentNode.SelectSingleNode("//base[@href]");
            Uri declared;
            if (baseNode != null && Uri.TryCreate(baseUri, HtmlEntity.DeEntitize(baseNode.GetAttributeValue("href", "")), out declared))
            {
                baseUri = declared;
            }
            var text = new StringBuilder();
            AppendText(doc.DocumentNode.SelectSingleNode("//body") ?? doc.DocumentNode, text);
            Text = string.Join("\r\n", text.ToString().Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0));
            foreach (HtmlNode a in doc.DocumentNode.SelectNodes("//a[@href]") ?? Enumerable.Empty<HtmlNode>())
            {
                string href = HtmlEntity.DeEntitize(a.GetAttributeValue("href", "")).Trim();
                HtmlNode image = a.SelectSingleNode(".//img[@alt]");
                string label = Clean(a.InnerText);
                label = label.Length > 0 ? label : image != null ? Clean(image.GetAttributeValue("alt", "")) : "";
                label = label.Length > 0 ? label : Clean(a.GetAttributeValue("title", ""));
                Uri absolute;
                Links.Add(new PageLink
                {
                    Text = label.Length > 0 ? label : href,
                    Href = href,
                    Url = Uri.TryCreate(baseUri, href, out absolute) ? absolute.AbsoluteUri : null,
                    Target = a.GetAttributeValue("target", "").Trim()
                });
            }
        }

        /// <summary>
        /// Chromium breaks text into lines by CSS layout. Here only tags in Blocks start and end
        /// lines, td and th add a space, and a style sheet changes nothing.
        /// </summary>
        private static void AppendText(HtmlNode node, StringBuilder text)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (child.NodeType == HtmlNodeType.Text)
                {
                    text.Append(Spaces.Replace(HtmlEntity.DeEntitize(child.InnerText), " "));
                }
                else if (child.NodeType == HtmlNodeType.Element && !Skipped.Contains(child.Name))
                {
                    bool block = Blocks.Contains(child.Name);
                    text.Append(block ? "\n" : "");
                    AppendText(child, text);
                    text.Append(block ? "\n" : child.Name == "td" || child.Name == "th" ? " " : "");
                }
            }
        }

        private static string Clean(string html)
        {
            return Spaces.Replace(HtmlEntity.DeEntitize(html ?? ""), " ").Trim();
        }

        /// <summary>
        /// Chromium also guesses an encoding from the bytes. Here only a UTF-8 BOM, the
        /// Content-Type charset or a meta charset in the first 4096 bytes count, and UTF-8 is the
        /// fallback.
        /// </summary>
        private static Encoding FindEncoding(string contentType, byte[] body)
        {
            if (body.Length >= 3 && body[0] == 0xEF && body[1] == 0xBB && body[2] == 0xBF)
            {
                return Encoding.UTF8;
            }
            Match match = Charset.Match(contentType);
            if (!match.Success)
            {
                match = MetaCharset.Match(Encoding.ASCII.GetString(body, 0, Math.Min(body.Length, 4096)));
            }
            return (match.Success ? EncodingNamed(match.Groups[1].Value) : null) ?? Encoding.UTF8;
        }

        private static Encoding EncodingNamed(string name)
        {
            name = name.ToLowerInvariant();
            try
            {
                // Browsers read gb2312 as its superset GBK (code page 936).
                return name == "gb2312" || name == "gbk" || name == "x-gbk" ? Encoding.GetEncoding(936) : Encoding.GetEncoding(name);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// The file name of a Content-Disposition header: filename*=UTF-8''..., or filename="..."
        /// percent-encoded or sent as raw UTF-8/GBK bytes (which .NET hands over as Latin-1 chars).
        /// </summary>
        private static string FileNameOf(string disposition)
        {
            Match match = Regex.Match(disposition, @"filename\*\s*=\s*[\w\-]*'[^']*'([^;]+)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                return Path.GetFileName(Uri.UnescapeDataString(match.Groups[1].Value.Trim()));
            }
            match = Regex.Match(disposition, @"filename\s*=\s*(""([^""]*)""|([^;]+))", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                return null;
            }
            string name = (match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value).Trim();
            if (name.Any(c => c > 0x7F && c <= 0xFF) && name.All(c => c <= 0xFF))
            {
                byte[] raw = Encoding.GetEncoding(28591).GetBytes(name);
                try
                {
                    name = new UTF8Encoding(false, true).GetString(raw);
                }
                catch (ArgumentException)
                {
                    name = EncodingNamed("gbk").GetString(raw);
                }
            }
            name = Path.GetFileName(name.Contains("%") ? Uri.UnescapeDataString(name) : name);
            return name.Length > 0 ? name : null;
        }
    }
}
