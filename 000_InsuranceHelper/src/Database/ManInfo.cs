/*
 * Holds the logged-in user as filled in by the platform client through GetInfo, and it can be sent
 * back with SaveInfo.
 */
namespace InsuranceHelper.Database
{
    /// <summary>
    /// 登录用户信息, 由保险应用服务平台提供
    /// </summary>
    public class ManInfo
    {
        public string name { get; set; }
        public string manNo { get; set; }
        public string password { get; set; }
        public int manId { get; set; }
        public string deptId { get; set; }
        /// <summary>
        /// 是否允许纯数据上传
        /// </summary>
        public bool pureDataUpload { get; set; }
    }
}
