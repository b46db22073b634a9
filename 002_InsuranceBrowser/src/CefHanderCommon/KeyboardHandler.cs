/*
 * Catches F5 before the page sees it and reloads the browser, while letting every other key pass
 * through to the page.
 */
using System.Windows.Forms;
using CefSharp;

namespace InsuranceBrowser.CefHanderCommon
{
    /// <summary>
    /// F5 刷新页面
    /// </summary>
    public class KeyboardHandler : IKeyboardHandler
    {
        public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            // Matching only RawKeyDown gives one reload per press (plus auto-repeat), not a second
            // one on key-up or for the Char event.
            if (type == KeyType.RawKeyDown && windowsKeyCode == (int)Keys.F5)
            {
                browserControl.Reload();
                // Returning true consumes the key, so the page's own handlers never receive F5.
                return true;
            }
            return false;
        }

        public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            // False lets every key reach the page normally.
            return false;
        }
    }
}
