namespace InsuranceHelper
{
    /// <summary>
    /// 随保单一起上传到平台的附加信息 (序列化为 JSON)
    /// </summary>
    public class BaoDanInfoExt
    {
        public string compCode;
        public int userId;
        public string userName;
        public string deptId;
        /// <summary>
        /// 签单员
        /// </summary>
        public string qdyId;
        public string qdyName;
        /// <summary>
        /// 经办人
        /// </summary>
        public string ddyId;
        public string ddyName;
        public string companyName;
        public int companyId;
        public string clientCode;
        public int channelId;
        public string channelName;
        public string onInsuranceNo;
        /// <summary>
        /// 保卡号 (印刷号)
        /// </summary>
        public string printNo;
        /// <summary>
        /// 发票号
        /// </summary>
        public string fpNo;
        /// <summary>
        /// 标志号
        /// </summary>
        public string standNo;
        public string dealer;
        /// <summary>
        /// 0 商业险, 1 交强险
        /// </summary>
        public string insuranceType;
        /// <summary>
        /// "1" 为纯数据上传
        /// </summary>
        public string isPureData;
    }
}
