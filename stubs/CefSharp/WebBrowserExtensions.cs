// Stand-in for CefSharp (Chromium), which cannot run here: the IWebBrowser extension methods.
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// Passes each call straight to GetBrowser() or to its MainFrame.
    /// </summary>
    public static class WebBrowserExtensions
    {
        public static void Back(this IWebBrowser browser)
        {
            browser.GetBrowser().GoBack();
        }

        public static void Forward(this IWebBrowser browser)
        {
            browser.GetBrowser().GoForward();
        }

        public static void Reload(this IWebBrowser browser, bool ignoreCache = false)
        {
            browser.GetBrowser().Reload(ignoreCache);
        }

        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            browser.GetBrowser().MainFrame.ExecuteJavaScriptAsync(script);
        }

        public static Task<string> GetSourceAsync(this IWebBrowser browser)
        {
            return browser.GetBrowser().MainFrame.GetSourceAsync();
        }
    }
}
