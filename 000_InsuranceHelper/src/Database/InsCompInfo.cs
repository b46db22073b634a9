/*
 * Describes the chosen company, channel, URL and account, and which extra numbers an upload needs.
 * It is exchanged with the platform client through IInsuranceClientService.GetInfo and SaveInfo.
 */
using System.Collections.Generic;

namespace InsuranceHelper.Database
{
    /// <summary>
    /// 当前选择的保险公司, 渠道, 网址和账号
    /// </summary>
    public class InsCompInfo
    {
        public int CompId { get; set; }
        public string CompName { get; set; }
        public string OriginalClientCode { get; set; }
        /// <summary>
        /// HasBkNo, HasBzNo, HasFpNo and HasYsNo each add one input row to SubmitWinForCatch, in
        /// that order, and only those rows are written back to BaoDanInfoExt.
        /// </summary>
        public bool HasBkNo { get; set; }
        public bool HasBzNo { get; set; }
        public bool HasFpNo { get; set; }
        public bool HasYsNo { get; set; }
        public string ItemMatchType { get; set; }
        public int ChannelId { get; set; }
        public string ChannelName { get; set; }
        public string CompUrl { get; set; }
        public string UrlId { get; set; }
        /// <summary>
        /// CompanyConfig.UpdateConfig looks this up first and falls back to OriginalClientCode only
        /// when it is null.
        /// </summary>
        public string ClientCode { get; set; }
        /// <summary>
        /// "ip:port", 空为不使用代理
        /// </summary>
        public string Proxy { get; set; }
        public AccountInfo AccountInfo { get; set; }
        public List<AccountInfo> UserPwdList { get; set; }
    }

    /// <summary>
    /// 保险公司系统的登录账号
    /// </summary>
    public class AccountInfo
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string MacAddress { get; set; }
        public string AccountName { get; set; }
        public string AccountID { get; set; }
    }
}
