/*
 * Switches the proxy in two places at once: the current user's IE settings in the registry, and
 * the default proxy for this process's WebRequest calls.
 */
using System.Net;
using Microsoft.Win32;

namespace InsuranceHelper
{
    /// <summary>
    /// 本进程网页访问的代理
    /// </summary>
    public static class ProxySetting
    {
        /// <summary>
        /// "ip:port" 使用该代理 (IE 设置和本进程的 WebRequest), 空则不使用代理
        /// </summary>
        public static void SetProxy(string proxy)
        {
            var on = !string.IsNullOrEmpty(proxy);
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
            {
                key.SetValue("ProxyEnable", on ? 1 : 0, RegistryValueKind.DWord);
                // When the proxy is turned off, ProxyServer is left as it was. The old address
                // stays stored but is ignored while ProxyEnable is 0.
                if (on)
                {
                    key.SetValue("ProxyServer", proxy);
                }
            }
            // An empty WebProxy means a direct connection, not the system proxy.
            WebRequest.DefaultWebProxy = on ? new WebProxy(proxy) : new WebProxy();
        }
    }
}
