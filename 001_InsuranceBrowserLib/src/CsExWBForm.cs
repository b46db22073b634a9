/*
 * MDI child tab that hosts the WinForms WebBrowser control and implements the page operations
 * driven by the main window's toolbar. While it is the selected tab, it keeps the main form's
 * toolbar and back/forward buttons in step with its own history. It fills stored credentials into
 * a login page once the page finishes loading. It hands the live page HTML to WebPageHelper for
 * upload. AxWebBrowserForm reuses it unchanged.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ALSAVIA.WinFormUI;
using InsuranceHelper;

namespace InsuranceBrowserLib
{
    /// <summary>
    /// IE (WebBrowser) 选项卡
    /// </summary>
    public class CsExWBForm : ZFormChild, IWebOperation
    {
        private readonly WebBrowser webBrowser = new WebBrowser();

        public CsExWBForm(string url)
        {
            webBrowser.Dock = DockStyle.Fill;
            webBrowser.ScriptErrorsSuppressed = true;
            Controls.Add(webBrowser);
            webBrowser.DocumentTitleChanged += (s, e) => Text = webBrowser.DocumentTitle;
            webBrowser.CanGoBackChanged += (s, e) => setButtons();
            webBrowser.CanGoForwardChanged += (s, e) => setButtons();
            webBrowser.DocumentCompleted += webBrowser_DocumentCompleted;
            // When this tab becomes active it shows the toolbar and pushes its own navigation
            // state, because the buttons belong to the shared main form.
            OnFormActive += () =>
            {
                var mainForm = MdiForm as MainForm;
                if (mainForm != null)
                {
                    mainForm.SetToolBarVisible(true);
                    setButtons();
                }
            };
            Load += (s, e) => webBrowser.Navigate(url);
        }

        public bool IsChrome
        {
            get { return false; }
        }

        public bool IsChromePopup
        {
            get { return false; }
        }

        /// <summary>
        /// Only the tab currently selected in the main form may change the shared buttons; history
        /// changes in background tabs are ignored here.
        /// </summary>
        private void setButtons()
        {
            var mainForm = MdiForm as MainForm;
            if (mainForm != null && mainForm.SelectedChild == this)
            {
                mainForm.SetButtons(webBrowser.CanGoBack, webBrowser.CanGoForward);
            }
        }

        /// <summary>
        /// 登录页 (有密码框) 加载后填入账号
        /// </summary>
        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlElement password = null;
            HtmlElement user = null;
            // Inputs are scanned in document order. The last text or untyped input seen before the
            // first password field becomes the username box, and the scan stops at that password
            // field. Example: inputs [text, text, password] pick the second text box.
            foreach (HtmlElement input in webBrowser.Document.GetElementsByTagName("input"))
            {
                var type = input.GetAttribute("type").ToLower();
                if (type == "password")
                {
                    password = input;
                    break;
                }
                if (type == "text" || type == "")
                {
                    user = input;
                }
            }
            // A page without a password input is not treated as a login page, and no account is
            // taken.
            if (password == null)
            {
                return;
            }
            // TakeLoginAccount hands out an account only once per login opportunity, so later page
            // loads leave the fields alone.
            var account = WebPageHelper.TakeLoginAccount();
            if (account != null)
            {
                if (user != null)
                {
                    user.SetAttribute("value", account.UserName);
                }
                password.SetAttribute("value", account.Password);
            }
        }

        public void Navigate(string url)
        {
            webBrowser.Navigate(url);
        }

        public void GoBack()
        {
            webBrowser.GoBack();
        }

        public void GoForward()
        {
            webBrowser.GoForward();
        }

        public override void Refresh()
        {
            webBrowser.Refresh();
        }

        public void RunScript()
        {
            using (var dlg = new OpenFileDialog() { Filter = "JavaScript (*.js)|*.js" })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK && webBrowser.Document != null)
                {
                    // The file's text is passed to the page's own eval, so it runs in the current
                    // document's script context.
                    webBrowser.Document.InvokeScript("eval", new object[] { File.ReadAllText(dlg.FileName) });
                }
            }
        }

        public void Submit()
        {
            WebPageHelper.Submit(this, pageSource(), false);
        }

        public void SubmitForGongbao()
        {
            WebPageHelper.Submit(this, pageSource(), true);
        }

        /// <summary>
        /// 清除登录状态
        /// </summary>
        public void ClearCache()
        {
            if (webBrowser.Document != null)
            {
                webBrowser.Document.ExecCommand("ClearAuthenticationCache", false, null);
            }
        }

        /// <summary>
        /// 当前页面 (含填写的内容) 的 HTML
        /// </summary>
        private string pageSource()
        {
            var doc = webBrowser.Document;
            // Body.Parent is the html element, so its OuterHtml serializes the live DOM. When
            // there is no document or no body yet, the raw DocumentText is returned instead.
            return doc == null || doc.Body == null ? webBrowser.DocumentText : doc.Body.Parent.OuterHtml;
        }
    }

    /// <summary>
    /// 另一种 IE 选项卡, 与 CsExWBForm 相同
    /// </summary>
    public class AxWebBrowserForm : CsExWBForm
    {
        public AxWebBrowserForm(string url)
            : base(url)
        {
        }
    }
}
