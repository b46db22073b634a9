// Stand-in for CefSharp (Chromium), which cannot run here: settings and one process-wide cookie jar.
using System;
using System.Net;

namespace CefSharp
{
    /// <summary>
    /// Global entry points. Every browser sends and keeps its cookies in one shared CookieContainer.
    /// </summary>
    public static class Cef
    {
        private static readonly CookieManager cookieManager = new CookieManager();
        internal static CefSettings Settings { get; private set; }

        internal static CookieContainer Cookies
        {
            get { return cookieManager.Container; }
        }

        public static bool Initialize(CefSettings settings)
        {
            Settings = settings ?? new CefSettings();
            return true;
        }

        public static void Shutdown()
        {
        }

        public static ICookieManager GetGlobalCookieManager()
        {
            return cookieManager;
        }
    }

    public class CefSettings
    {
        public CefSettings()
        {
            CachePath = "";
            Locale = "en-US";
        }

        public string CachePath { get; set; }
        public string Locale { get; set; }
    }

    public interface IDeleteCookiesCallback
    {
    }

    public interface ICookieManager
    {
        /// <summary>
        /// No url: deletes every cookie. A url: deletes the cookies sent to it (only those called
        /// name, when a name is given).
        /// </summary>
        bool DeleteCookies(string url = null, string name = null, IDeleteCookiesCallback callback = null);
    }

    internal sealed class CookieManager : ICookieManager
    {
        private readonly object sync = new object();
        private CookieContainer container = new CookieContainer();

        internal CookieContainer Container
        {
            get
            {
                lock (sync)
                {
                    return container;
                }
            }
        }

        public bool DeleteCookies(string url = null, string name = null, IDeleteCookiesCallback callback = null)
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(url))
                {
                    container = new CookieContainer();
                    return true;
                }
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                {
                    return false;
                }
                foreach (Cookie cookie in container.GetCookies(uri))
                {
                    if (string.IsNullOrEmpty(name) || cookie.Name == name)
                    {
                        cookie.Expired = true;
                    }
                }
                return true;
            }
        }
    }
}
