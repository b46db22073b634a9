/*
 * Decides whether the selected insurance company's site opens in a Chromium tab or an IE tab. One
 * shared instance starts at IETab. Each UpdateConfig call rereads CompanyConfig.json from the
 * program folder and sets OpenWebType from whether the company's code is listed there. OpenWebType
 * therefore reflects a company only after UpdateConfig has run for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InsuranceHelper.Database;
using Newtonsoft.Json;

namespace InsuranceHelper
{
    /// <summary>
    /// 保险公司网页的打开方式, 由程序目录下的 CompanyConfig.json 决定
    /// </summary>
    public class CompanyConfig
    {
        public enum OpenType
        {
            /// <summary>
            /// Chromium 选项卡
            /// </summary>
            ChromiumTab,
            /// <summary>
            /// IE 选项卡
            /// </summary>
            IETab
        }

        private static CompanyConfig instance;

        public static CompanyConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CompanyConfig();
                }
                return instance;
            }
        }

        /// <summary>
        /// Matches a JSON object such as {"ChromiumTab": ["A1", "B2"]}. When the key is absent the
        /// list stays empty, and every company gets IETab.
        /// </summary>
        private class Settings
        {
            public List<string> ChromiumTab = new List<string>();
        }

        public OpenType OpenWebType { get; private set; }

        public CompanyConfig()
        {
            OpenWebType = OpenType.IETab;
        }

        /// <summary>
        /// 按保险公司代码取打开方式
        /// </summary>
        public void UpdateConfig(Customize customize, InsCompInfo compInfo)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompanyConfig.json");
            var settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path));
            // ClientCode wins, and OriginalClientCode is used only when ClientCode is null. The
            // match in Contains is exact and case-sensitive.
            var code = compInfo.ClientCode ?? compInfo.OriginalClientCode;
            OpenWebType = settings.ChromiumTab.Contains(code) ? OpenType.ChromiumTab : OpenType.IETab;
        }
    }
}
