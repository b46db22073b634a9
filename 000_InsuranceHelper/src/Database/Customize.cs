namespace InsuranceHelper.Database
{
    /// <summary>
    /// 客户定制信息: 客户代码, 版本, 平台服务地址
    /// </summary>
    public class Customize
    {
        public string CompCode { get; set; }
        public string Version { get; set; }
        public string ServerUrl { get; set; }
        public bool IsTest { get; set; }
        /// <summary>
        /// 必须先收款才能上传
        /// </summary>
        public bool MustShoukuan { get; set; }
    }
}
