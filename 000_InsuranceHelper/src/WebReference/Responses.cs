/*
 * Data types for the platform web service's replies. commonResponse is the XML-serialized reply
 * envelope carrying a result code, a message and a data string. compAndChannelResponse lists an
 * insurer's channels as channelResponse arrays, and each channel lists its URL and account rows as
 * insurDetailInfo.
 */
using System.Xml.Serialization;

namespace InsuranceHelper.WebReference
{
    /// <summary>
    /// 平台服务的通用应答: reposecode 1 为成功, message 为提示, data 为附加数据 (JSON)
    /// </summary>
    [XmlType(Namespace = CompClientServiceImplService.Namespace)]
    public class commonResponse
    {
        /// <summary>
        /// Unqualified keeps these child elements out of the type's namespace. WebPageHelper.Upload
        /// treats only a reposecode of 1 as success and passes message back to its caller either
        /// way.
        /// </summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int reposecode { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string message { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string data { get; set; }
    }

    /// <summary>
    /// 保险公司及其渠道
    /// </summary>
    public class compAndChannelResponse
    {
        public int compId { get; set; }
        public string iconCode { get; set; }
        public string compName { get; set; }
        public bool hasBkNo { get; set; }
        public bool hasBzNo { get; set; }
        public bool hasFpNo { get; set; }
        public bool hasYsNo { get; set; }
        public string itemMatchType { get; set; }
        /// <summary>
        /// Each channel lists its own URL and account rows, so one insurer expands to every row of
        /// every channel.
        /// </summary>
        public channelResponse[] channelList { get; set; }
    }

    /// <summary>
    /// 渠道及其网址账号明细
    /// </summary>
    public class channelResponse
    {
        public int channelId { get; set; }
        public string channelName { get; set; }
        public insurDetailInfo[] detail { get; set; }
    }

    /// <summary>
    /// 一个网址下的一个账号 (没有账号时 accId 为空)
    /// </summary>
    public class insurDetailInfo
    {
        public string id { get; set; }
        public string urlName { get; set; }
        public string compUrls { get; set; }
        public string clientCode { get; set; }
        public string proxyIp { get; set; }
        public string port { get; set; }
        public string accId { get; set; }
        public string accountName { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string macAddr { get; set; }
        public string seesionInfo { get; set; }
    }
}
