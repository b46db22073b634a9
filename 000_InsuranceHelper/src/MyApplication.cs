/*
 * Holds process-wide state behind plain static properties. Each value stays null until startup
 * code assigns it, so readers see null before that point.
 */
using InsuranceHelper.Database;
using InsuranceHelper.WebReference;

namespace InsuranceHelper
{
    /// <summary>
    /// 本进程共享的登录用户, 定制信息, 保险公司列表和当前保险公司
    /// </summary>
    public static class MyApplication
    {
        public static ManInfo UserInfo { get; set; }

        public static Customize CustomizeInfo { get; set; }

        public static InsCompInfo CurInsCompInfo { get; set; }

        public static compAndChannelResponse[] CompAndChannelResponse { get; set; }

        /// <summary>
        /// 登录页填入账号后, 是否把账号告诉平台客户端
        /// </summary>
        public static bool IsUploadPwd { get; set; }
    }
}
