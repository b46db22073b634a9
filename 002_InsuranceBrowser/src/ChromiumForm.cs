/*
 * Hosts one ChromiumWebBrowser as an MDI child tab of MainForm and carries out the toolbar's
 * IWebOperation commands on it. Browser events arrive on CEF threads, so every UI change goes
 * through onUiThread, which queues it with BeginInvoke. Back/forward state is cached in two fields
 * and pushed to MainForm's shared buttons only while this tab is selected, and again when it
 * becomes active. Login pages get an account filled in after load, and page popups open as new
 * tabs through the nested PopupHandler.
 */
using System;
using System.IO;
using System.Web;
using System.Windows.Forms;
using ALSAVIA.WinFormUI;
using CefSharp;
using CefSharp.WinForms;
using InsuranceBrowser.CefHanderCommon;
using InsuranceBrowserLib;
using InsuranceHelper;

namespace InsuranceBrowser
{
    /// <summary>
    /// Chromium 选项卡
    /// </summary>
    public class ChromiumForm : ZFormChild, IWebOperation
    {
        private readonly ChromiumWebBrowser webBrowser;
        /// <summary>
        /// Last state from LoadingStateChanged, kept so setButtons can redraw the toolbar when the
        /// tab is reactivated without waiting for another load.
        /// </summary>
        private bool canGoBack;
        private bool canGoForward;

        /// <summary>
        /// 页面弹出的窗口
        /// </summary>
        public bool IsChromePopup { get; set; }

        public bool IsChrome
        {
            get { return true; }
        }

        public ChromiumForm(string url)
        {
            Text = "正在加载...";
            webBrowser = new ChromiumWebBrowser(url);
            webBrowser.Dock = DockStyle.Fill;
            Controls.Add(webBrowser);
            webBrowser.DownloadHandler = new DownloadHandler();
            webBrowser.MenuHandler = new MenuHandler();
            webBrowser.KeyboardHandler = new KeyboardHandler();
            webBrowser.LifeSpanHandler = new PopupHandler(this);
            // Title changes come from a CEF thread, so the tab text is set on the UI thread.
            webBrowser.TitleChanged += (s, e) => onUiThread(() => Text = e.Title);
            webBrowser.LoadingStateChanged += (s, e) =>
            {
                canGoBack = e.CanGoBack;
                canGoForward = e.CanGoForward;
                // The flags are written first, then setButtons reads them later on the UI thread.
                onUiThread(setButtons);
            };
            webBrowser.FrameLoadEnd += webBrowser_FrameLoadEnd;
            // On activation the toolbar is shown and the buttons are refreshed from the cached
            // flags.
            OnFormActive += () =>
            {
                var mainForm = MdiForm as MainForm;
                if (mainForm != null)
                {
                    mainForm.SetToolBarVisible(true);
                    setButtons();
                }
            };
        }

        private void onUiThread(Action action)
        {
            // Before the handle exists or after disposal the action is dropped silently, for
            // example a title arriving after the tab closed; BeginInvoke would throw in those
            // states.
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(action);
            }
        }

        private void setButtons()
        {
            var mainForm = MdiForm as MainForm;
            // Only the selected tab may drive the shared back/forward buttons, so a background tab
            // finishing a load does not overwrite them.
            if (mainForm != null && mainForm.SelectedChild == this)
            {
                mainForm.SetButtons(canGoBack, canGoForward);
            }
        }

        /// <summary>
        /// 登录页 (有密码框) 加载后填入账号
        /// </summary>
        private void webBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // Subframes are skipped. The main frame's HTML is fetched and lowercased, so
            // TYPE="Password" also matches, but only the double-quoted form counts.
            if (!e.Frame.IsMain || !webBrowser.GetSourceAsync().Result.ToLower().Contains("type=\"password\""))
            {
                return;
            }
            onUiThread(() =>
            {
                // A null account means nothing to fill, and the script is skipped.
                var account = WebPageHelper.TakeLoginAccount();
                if (account != null)
                {
                    // The script walks the inputs in order, remembering the last text or untyped
                    // input. At the first password box it puts the user name into that remembered
                    // input and the password into the box, then stops. Both values are
                    // JavaScript-string-encoded so quotes cannot break the string literals.
                    webBrowser.ExecuteScriptAsync("(function(u,p){var ins=document.getElementsByTagName('input'),t=null;" +
                        "for(var i=0;i<ins.length;i++){var y=(ins[i].type||'').toLowerCase();" +
                        "if(y=='password'){if(t)t.value=u;ins[i].value=p;break;}if(y=='text'||y=='')t=ins[i];}})('" +
                        HttpUtility.JavaScriptStringEncode(account.UserName) + "','" + HttpUtility.JavaScriptStringEncode(account.Password) + "');");
                }
            });
        }

        public void Navigate(string url)
        {
            webBrowser.Load(url);
        }

        public void GoBack()
        {
            webBrowser.Back();
        }

        public void GoForward()
        {
            webBrowser.Forward();
        }

        public override void Refresh()
        {
            webBrowser.Reload();
        }

        public void RunScript()
        {
            // Runs a user-chosen .js file in the current page; nothing runs if the dialog is
            // cancelled.
            using (var dlg = new OpenFileDialog() { Filter = "JavaScript (*.js)|*.js" })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    webBrowser.ExecuteScriptAsync(File.ReadAllText(dlg.FileName));
                }
            }
        }

        public void Submit()
        {
            // Waits for the page source and hands it to WebPageHelper; the false/true flag is the
            // only difference from SubmitForGongbao.
            WebPageHelper.Submit(this, webBrowser.GetSourceAsync().Result, false);
        }

        public void SubmitForGongbao()
        {
            WebPageHelper.Submit(this, webBrowser.GetSourceAsync().Result, true);
        }

        /// <summary>
        /// 清除 Cookie (登录状态)
        /// </summary>
        public void ClearCache()
        {
            Cef.GetGlobalCookieManager().DeleteCookies("", "");
        }

        /// <summary>
        /// 页面弹出的窗口在新选项卡打开
        /// </summary>
        private class PopupHandler : ILifeSpanHandler
        {
            /// <summary>
            /// The owning tab, used to reach its MdiForm and its UI thread.
            /// </summary>
            private readonly ChromiumForm form;

            public PopupHandler(ChromiumForm form)
            {
                this.form = form;
            }

            public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
            {
                // Returning true cancels CEF's own popup window; newBrowser stays null because the
                // new tab builds its own browser from targetUrl.
                newBrowser = null;
                form.onUiThread(() =>
                {
                    var mainForm = form.MdiForm as MainForm;
                    if (mainForm != null)
                    {
                        // IsChromePopup marks the new tab as one a page opened.
                        mainForm.AddTableForm(new ChromiumForm(targetUrl) { IsChromePopup = true });
                    }
                });
                return true;
            }

            public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
            {
            }

            public bool DoClose(IWebBrowser browserControl, IBrowser browser)
            {
                // False lets the browser close normally.
                return false;
            }

            public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
            {
            }
        }
    }
}
