using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace InsuranceHelper
{
    /// <summary>
    /// 程序配置 (.config 的 appSettings)
    /// </summary>
    public class AppSettings
    {
        private static AppSettings instance;
        private static Dictionary<string, string> values;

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
            get { return Get("UseCsExWB") == "true"; }
        }

        /// <summary>
        /// 配置项的值, 没有为 null. 直接读配置文件: Mono 上 HttpUtility 在某些应用域里会换掉
        /// ConfigurationManager 的配置来源, 之后它的 AppSettings 就读不到值了
        /// </summary>
        internal static string Get(string key)
        {
            if (values == null)
            {
                values = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).Root
                    .Elements("appSettings").Elements("add").ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
            }
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }
    }
}
