using System.Configuration;

namespace InsuranceHelper
{
    /// <summary>
    /// 程序配置 (.config 的 appSettings)
    /// </summary>
    public class AppSettings
    {
        private static AppSettings instance;

        public static AppSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AppSettings();
                }
                return instance;
            }
        }

        /// <summary>
        /// IE 选项卡用 CsExWBForm, 否则用 AxWebBrowserForm
        /// </summary>
        public bool UseCsExWB
        {
            get { return ConfigurationManager.AppSettings["UseCsExWB"] == "true"; }
        }
    }
}
