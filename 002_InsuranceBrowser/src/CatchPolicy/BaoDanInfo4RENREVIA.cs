namespace InsuranceBrowser.CatchPolicy
{
    /// <summary>
    /// 人保保单的各页面内容, 序列化为 JSON 上传
    /// </summary>
    public class BaoDanInfo4RENREVIA
    {
        /// <summary>
        /// 保单头
        /// </summary>
        public string policyNo;
        /// <summary>
        /// 车辆信息
        /// </summary>
        public string carInfo;
        /// <summary>
        /// 关系人
        /// </summary>
        public string custName;
        /// <summary>
        /// 特别约定
        /// </summary>
        public string specialMemo;
        /// <summary>
        /// 缴费计划
        /// </summary>
        public string getMoneyData;
        /// <summary>
        /// 保费合计
        /// </summary>
        public string totalInfo;
        /// <summary>
        /// 商业险险别
        /// </summary>
        public string detailInsurance;
        /// <summary>
        /// 交强险
        /// </summary>
        public string jqxInfo;
        /// <summary>
        /// 辅助信息
        /// </summary>
        public string assistInfo;
        /// <summary>
        /// 续保信息
        /// </summary>
        public string xubaoInfo;
    }
}
