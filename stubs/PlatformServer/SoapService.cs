// Stand-in for the platform server, written from the product's callers: the SOAP service CompClientServiceImpl.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    /// <summary>
    /// SOAP 1.1, document/literal wrapped: getUpdateVi, save, saveMore and saveVehicle, each answering
    /// a commonResponse (reposecode, message, data). Uploads are stored as one JSON file each.
    /// </summary>
    public class SoapService
    {
        private const string Namespace = "http://service.client.platform/";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private readonly JObject latest;
        private readonly string storeFolder;
        private readonly object storeLock = new object();
        private int counter;

        public SoapService(JObject data, string storeFolder)
        {
            latest = (JObject)data["latest"];
            this.storeFolder = storeFolder;
            counter = Directory.GetFiles(storeFolder, "*.json").Length;
        }

        public Reply Handle(Stream body, out string operation)
        {
            operation = "";
            XElement call;
            try
            {
                XElement soapBody = XDocument.Load(body).Root.Elements().FirstOrDefault(e => e.Name.LocalName == "Body");
                call = soapBody == null ? null : soapBody.Elements().FirstOrDefault();
            }
            catch (XmlException ex)
            {
                return Fault("Request is not XML: " + ex.Message);
            }
            if (call == null)
            {
                return Fault("No operation in the SOAP Body");
            }
            operation = call.Name.LocalName;
            if (call.Name.NamespaceName != Namespace)
            {
                return Fault("Unknown operation " + call.Name);
            }
            switch (operation)
            {
                case "getUpdateVi":
                    return GetUpdateVi(Arg(call, "version"));
                case "save":
                case "saveVehicle":
                    return Save(call, "webData", "html", "json");
                case "saveMore":
                    return Save(call, "webData1", "webData2", "html1", "html2", "json");
                default:
                    return Fault("Unknown operation " + operation);
            }
        }

        /// <summary>
        /// A child element's text by local name; a missing element (a null argument) gives "".
        /// </summary>
        private static string Arg(XElement call, string name)
        {
            XElement element = call.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return element == null ? "" : element.Value;
        }

        private Reply GetUpdateVi(string version)
        {
            string vi = (string)latest["vi"];
            if (CompareVersions(vi, version) > 0)
            {
                var info = new JObject
                {
                    ["vi"] = vi,
                    ["url"] = latest["url"],
                    ["vname"] = latest["vname"],
                    ["content"] = latest["content"]
                };
                return Respond("getUpdateVi", 1, "发现新版本 " + vi, info.ToString(Newtonsoft.Json.Formatting.None));
            }
            return Respond("getUpdateVi", 1, "当前已是最新版本");
        }

        /// <summary>
        /// Compares dotted numbers part by part; a missing or non-numeric part counts as 0.
        /// </summary>
        private static int CompareVersions(string a, string b)
        {
            string[] x = (a ?? "").Split('.');
            string[] y = (b ?? "").Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int p, q;
                int.TryParse(i < x.Length ? x[i].Trim() : "", out p);
                int.TryParse(i < y.Length ? y[i].Trim() : "", out q);
                if (p != q)
                {
                    return p.CompareTo(q);
                }
            }
            return 0;
        }

        /// <summary>
        /// Stores an upload; names lists the operation's arguments, the last being json (BaoDanInfoExt).
        /// </summary>
        private Reply Save(XElement call, params string[] names)
        {
            var arguments = new JObject();
            bool hasPolicy = false;
            foreach (string name in names)
            {
                string value = Arg(call, name);
                arguments[name] = value;
                hasPolicy |= name != "json" && !string.IsNullOrWhiteSpace(value);
            }
            if (!hasPolicy)
            {
                return Respond(call.Name.LocalName, 0, "上传失败: 没有保单数据");
            }
            try
            {
                JObject.Parse((string)arguments["json"]);
            }
            catch (JsonException)
            {
                return Respond(call.Name.LocalName, 0, "上传失败: 附加信息格式错误");
            }

            int number;
            lock (storeLock)
            {
                number = ++counter;
                DateTime now = DateTime.Now;
                var record = new JObject
                {
                    ["operation"] = call.Name.LocalName,
                    ["time"] = now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    ["arguments"] = arguments
                };
                string file = Path.Combine(storeFolder, now.ToString("yyyyMMdd-HHmmss-fff") + "-" + number + ".json");
                File.WriteAllText(file, record.ToString(Newtonsoft.Json.Formatting.Indented), Utf8);
            }
            return Respond(call.Name.LocalName, 1, "上传成功, 保单已保存 (编号 " + number + ")");
        }

        /// <summary>
        /// A commonResponse; as the platform does, the wrapper is qualified and return's elements are not.
        /// </summary>
        private static Reply Respond(string operation, int code, string message, string data = "")
        {
            byte[] body = Envelope(writer =>
            {
                writer.WriteStartElement("ns2", operation + "Response", Namespace);
                writer.WriteStartElement("return", "");
                writer.WriteElementString("reposecode", "", code.ToString());
                writer.WriteElementString("message", "", message);
                writer.WriteElementString("data", "", data);
                writer.WriteEndElement();
                writer.WriteEndElement();
            });
            string summary = "reposecode " + code + " " + message + (data.Length > 0 ? " data " + data : "");
            return new Reply(200, "text/xml; charset=utf-8", body, summary);
        }

        private static Reply Fault(string reason)
        {
            byte[] body = Envelope(writer =>
            {
                writer.WriteStartElement("soap", "Fault", SoapNamespace);
                writer.WriteElementString("faultcode", "", "soap:Client");
                writer.WriteElementString("faultstring", "", reason);
                writer.WriteEndElement();
            });
            return new Reply(500, "text/xml; charset=utf-8", body, "SOAP Fault: " + reason);
        }

        private static byte[] Envelope(Action<XmlWriter> writeBody)
        {
            var stream = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = Utf8 }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("soap", "Envelope", SoapNamespace);
                writer.WriteStartElement("soap", "Body", SoapNamespace);
                writeBody(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            return stream.ToArray();
        }
    }
}
