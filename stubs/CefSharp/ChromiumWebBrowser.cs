// Stand-in for CefSharp (Chromium), which cannot run here: a plain viewer of a page's title, text and links.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public interface IWinFormsWebBrowser : IWebBrowser
    {
        event EventHandler<AddressChangedEventArgs> AddressChanged;
        event EventHandler<TitleChangedEventArgs> TitleChanged;
    }

    /// <summary>
    /// Fetches pages with HttpWebRequest and shows their title and text, with a LinkLabel for each
    /// link. As in CefSharp, events and handlers are called on background threads (keys and the
    /// context menu on the UI thread); the view itself is updated on the UI thread.
    /// </summary>
    public class ChromiumWebBrowser : Control, IWinFormsWebBrowser
    {
        private static readonly Lazy<Font> PageFont = new Lazy<Font>(FindPageFont);
        private readonly object sync = new object();
        private readonly List<string> history = new List<string>();
        private readonly Dictionary<string, object> boundObjects = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly SynchronizationContext uiContext;
        private readonly Host host;
        private readonly Label titleLabel;
        private readonly TextBox textBox;
        private readonly FlowLayoutPanel linkPanel;
        private int historyIndex = -1;
        private int navigation;
        private string source = "";
        private bool created;
        private bool closed;

        public ChromiumWebBrowser(string address)
        {
            Address = address;
            host = new Host(this);
            Font = PageFont.Value;
            BackColor = SystemColors.Window;
            textBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, BorderStyle = BorderStyle.None, BackColor = SystemColors.Window };
            linkPanel = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 280, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(8) };
            titleLabel = new Label { Dock = DockStyle.Top, Height = 36, Font = new Font(Font.FontFamily, 13f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Opening += OnMenuOpening;
            // Posted, so that a chosen command is run before the menu is reported dismissed.
            ContextMenuStrip.Closed += (s, e) => uiContext.Post(state => MenuHandler?.OnContextMenuDismissed(this, host, host), null);
            Controls.Add(textBox);
            Controls.Add(linkPanel);
            Controls.Add(titleLabel);
            foreach (Control control in new Control[] { this, textBox, linkPanel, titleLabel })
            {
                HookInput(control);
            }
            // Work for the view is posted to the thread that made the browser. Like CEF, which creates
            // its browser with the control's window, the first load starts once the handle exists.
            uiContext = SynchronizationContext.Current as WindowsFormsSynchronizationContext ?? new WindowsFormsSynchronizationContext();
        }

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        public IDownloadHandler DownloadHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public string Address { get; private set; }
        public bool IsLoading { get; private set; }

        public bool CanGoBack => historyIndex > 0;
        public bool CanGoForward => historyIndex < history.Count - 1;

        public void Load(string url)
        {
            StartLoad(url, true, false);
        }

        /// <summary>
        /// The options are ignored here, and an object can be registered at any time; CefSharp
        /// throws once the underlying browser has been created.
        /// </summary>
        public void RegisterJsObject(string name, object objectToBind, BindingOptions options = null)
        {
            lock (sync)
            {
                boundObjects[name] = objectToBind;
            }
        }

        public IBrowser GetBrowser()
        {
            return host;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!created)
            {
                created = true;
                BeginInvoke(new Action(() =>
                {
                    if (!string.IsNullOrEmpty(Address) && navigation == 0)
                    {
                        StartLoad(Address, true, false);
                    }
                    Task.Run(() => LifeSpanHandler?.OnAfterCreated(this, host));
                }));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !closed)
            {
                closed = true;
                Interlocked.Increment(ref navigation);
                ILifeSpanHandler handler = LifeSpanHandler;
                if (handler != null && created)
                {
                    handler.DoClose(this, host);
                    handler.OnBeforeClose(this, host);
                }
            }
            base.Dispose(disposing);
        }

        private void GoTo(int step)
        {
            string url;
            lock (sync)
            {
                int index = historyIndex + step;
                if (index < 0 || index >= history.Count)
                {
                    return;
                }
                historyIndex = index;
                url = history[index];
            }
            StartLoad(url, false, false);
        }

        private void StartLoad(string url, bool addToHistory, bool ignoreCache)
        {
            url = (url ?? "").Trim();
            if (closed || url.Length == 0)
            {
                return;
            }
            if (IsScript(url))
            {
                lock (sync)
                {
                    JsBinding.Run(Uri.UnescapeDataString(url.Substring("javascript:".Length)), boundObjects);
                }
                return;
            }
            if (!url.Contains("://") && !url.StartsWith("about:") && !url.StartsWith("file:"))
            {
                url = "http://" + url;
            }
            int id = Interlocked.Increment(ref navigation);
            Task.Run(() => Navigate(url, addToHistory, ignoreCache, id));
        }

        private static bool IsScript(string url)
        {
            return url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase);
        }

        private void Navigate(string url, bool addToHistory, bool ignoreCache, int id)
        {
            IsLoading = true;
            RaiseLoadingState();
            Page page = Page.Fetch(url, ignoreCache);
            if (id != Volatile.Read(ref navigation))
            {
                return;
            }
            if (page.IsDownload)
            {
                IsLoading = false;
                RaiseLoadingState();
                Download(page);
                return;
            }
            lock (sync)
            {
                if (addToHistory)
                {
                    history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
                    if (historyIndex < 0 || history[historyIndex] != page.Url)
                    {
                        history.Add(page.Url);
                        historyIndex++;
                    }
                }
                else if (historyIndex >= 0)
                {
                    history[historyIndex] = page.Url;
                }
                source = page.Html;
                Address = page.Url;
            }
            Raise(AddressChanged, new AddressChangedEventArgs(host, page.Url));
            RunOnUi(() => Display(page));
            Raise(TitleChanged, new TitleChangedEventArgs(page.Title));
            Raise(FrameLoadEnd, new FrameLoadEndEventArgs(host, host, page.StatusCode));
            if (id == Volatile.Read(ref navigation))
            {
                IsLoading = false;
                RaiseLoadingState();
            }
        }

        private void RaiseLoadingState()
        {
            Raise(LoadingStateChanged, new LoadingStateChangedEventArgs(host, CanGoBack, CanGoForward, IsLoading));
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            try
            {
                handler?.Invoke(this, args);
            }
            catch (Exception ex)
            {
                Trace.TraceError("ChromiumWebBrowser: an event handler failed: " + ex);
            }
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it a while (not for ever: the UI thread may
        /// itself be waiting for an event of this browser).
        /// </summary>
        private void RunOnUi(Action action)
        {
            var done = new ManualResetEventSlim();
            uiContext.Post(state =>
            {
                try
                {
                    if (!IsDisposed)
                    {
                        action();
                    }
                }
                finally
                {
                    done.Set();
                }
            }, null);
            done.Wait(5000);
        }

        private void Display(Page page)
        {
            SuspendLayout();
            titleLabel.Text = page.Title;
            textBox.Text = page.Text;
            List<Control> old = linkPanel.Controls.Cast<Control>().ToList();
            linkPanel.Controls.Clear();
            old.ForEach(control => control.Dispose());
            foreach (PageLink link in page.Links)
            {
                var label = new LinkLabel { Text = link.Text, Tag = link.Href, AutoSize = true, MaximumSize = new Size(250, 0), Margin = new Padding(2, 3, 2, 3) };
                label.LinkClicked += (s, e) => Follow(link);
                HookInput(label);
                linkPanel.Controls.Add(label);
            }
            ResumeLayout();
        }

        private void Follow(PageLink link)
        {
            if (IsScript(link.Href))
            {
                Load(link.Href);
                return;
            }
            if (link.Url == null || link.Href.StartsWith("#"))
            {
                return;
            }
            string target = link.Target.ToLowerInvariant();
            if (target.Length == 0 || target == "_self" || target == "_parent" || target == "_top")
            {
                Load(link.Url);
                return;
            }
            Task.Run(() =>
            {
                bool noJavascriptAccess = false;
                var popup = new PopupArguments();
                IWebBrowser newBrowser;
                ILifeSpanHandler handler = LifeSpanHandler;
                string frameName = target == "_blank" ? "" : link.Target;
                if (handler == null || !handler.OnBeforePopup(this, host, host, link.Url, frameName, WindowOpenDisposition.NewForegroundTab, true,
                    popup, popup, popup, ref noJavascriptAccess, out newBrowser))
                {
                    Load(link.Url);
                }
            });
        }

        private void Download(Page page)
        {
            IDownloadHandler handler = DownloadHandler;
            if (handler == null)
            {
                return;
            }
            var before = new Callback();
            handler.OnBeforeDownload(host, NewItem(page, null, false), before);
            string path = before.Path;
            if (path == null)
            {
                return;
            }
            if (path.Length == 0)
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads", page.FileName);
            }
            if (before.ShowDialog)
            {
                uiContext.Send(state => path = AskPath(path), null);
                if (path == null)
                {
                    return;
                }
            }
            var progress = new Callback();
            handler.OnDownloadUpdated(host, NewItem(page, path, false), progress);
            if (progress.Cancelled)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, page.Body);
            handler.OnDownloadUpdated(host, NewItem(page, path, true), progress);
        }

        private static DownloadItem NewItem(Page page, string path, bool complete)
        {
            return new DownloadItem
            {
                Url = page.Url,
                SuggestedFileName = page.FileName,
                FullPath = path,
                MimeType = page.MimeType,
                TotalBytes = page.Body.Length,
                ReceivedBytes = complete ? page.Body.Length : 0,
                IsInProgress = !complete,
                IsComplete = complete
            };
        }

        private string AskPath(string path)
        {
            using (var dialog = new SaveFileDialog { FileName = Path.GetFileName(path), InitialDirectory = Path.GetDirectoryName(path) })
            {
                return dialog.ShowDialog(FindForm()) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        private void HookInput(Control control)
        {
            control.KeyDown += (s, e) => OnKey(e, KeyType.RawKeyDown);
            control.KeyUp += (s, e) => OnKey(e, KeyType.KeyUp);
            control.ContextMenuStrip = ContextMenuStrip;
        }

        private void OnKey(KeyEventArgs e, KeyType type)
        {
            IKeyboardHandler handler = KeyboardHandler;
            if (handler == null)
            {
                return;
            }
            CefEventFlags flags = (e.Shift ? CefEventFlags.ShiftDown : 0) | (e.Control ? CefEventFlags.ControlDown : 0) | (e.Alt ? CefEventFlags.AltDown : 0);
            bool shortcut = false;
            // Only raw key-down and key-up are reported here, always with a native key code of 0;
            // CEF also reports Char events and passes the platform's own key code.
            if (handler.OnPreKeyEvent(this, host, type, (int)e.KeyCode, 0, flags, e.Alt, ref shortcut)
                || handler.OnKeyEvent(this, host, type, (int)e.KeyCode, 0, flags, e.Alt))
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void OnMenuOpening(object sender, CancelEventArgs e)
        {
            bool chinese = Cef.Settings != null && (Cef.Settings.Locale ?? "").StartsWith("zh", StringComparison.OrdinalIgnoreCase);
            // The default menu here always holds just these four commands; Chromium's own menu
            // changes with what was clicked, such as a link, a selection or an editable field.
            var model = new MenuModel();
            model.AddItem(CefMenuCommand.Back, chinese ? "返回" : "Back");
            model.AddItem(CefMenuCommand.Forward, chinese ? "前进" : "Forward");
            model.AddItem(CefMenuCommand.Reload, chinese ? "重新加载" : "Reload");
            model.AddItem(CefMenuCommand.ViewSource, chinese ? "查看网页源代码" : "View page source");
            Point point = PointToClient(Cursor.Position);
            var link = ContextMenuStrip.SourceControl as LinkLabel;
            var parameters = new MenuParams { XCoord = point.X, YCoord = point.Y, LinkUrl = link == null ? "" : (string)link.Tag, PageUrl = Address };
            IContextMenuHandler handler = MenuHandler;
            ContextMenuStrip.Items.Clear();
            if (handler != null)
            {
                handler.OnBeforeContextMenu(this, host, host, parameters, model);
                if (handler.RunContextMenu(this, host, host, parameters, model, new Callback { Browser = this }))
                {
                    e.Cancel = true;
                    return;
                }
            }
            for (int i = 0; i < model.Count; i++)
            {
                CefMenuCommand command = model.GetCommandIdAt(i);
                var item = new ToolStripMenuItem(model.GetLabelAt(i)) { Tag = command };
                item.Enabled = command == CefMenuCommand.Back ? CanGoBack : command != CefMenuCommand.Forward || CanGoForward;
                item.Click += (s, a) =>
                {
                    if (handler == null || !handler.OnContextMenuCommand(this, host, host, parameters, command, CefEventFlags.None))
                    {
                        Execute(command);
                    }
                };
                ContextMenuStrip.Items.Add(item);
            }
            e.Cancel = model.Count == 0;
        }

        private void Execute(CefMenuCommand command)
        {
            switch (command)
            {
                case CefMenuCommand.Back:
                    GoTo(-1);
                    break;
                case CefMenuCommand.Forward:
                    GoTo(1);
                    break;
                case CefMenuCommand.Reload:
                case CefMenuCommand.ReloadNoCache:
                    host.Reload(command == CefMenuCommand.ReloadNoCache);
                    break;
                case CefMenuCommand.ViewSource:
                    var view = new Form { Text = "view-source:" + Address, Size = new Size(800, 600) };
                    lock (sync)
                    {
                        view.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Text = source.Replace("\r\n", "\n").Replace("\n", "\r\n") });
                    }
                    view.Show(FindForm());
                    break;
            }
        }

        /// <summary>
        /// The first installed font that has Chinese glyphs, else the default one.
        /// </summary>
        private static Font FindPageFont()
        {
            var installed = new HashSet<string>(FontFamily.Families.Select(f => f.Name), StringComparer.OrdinalIgnoreCase);
            string name = new[] { "Microsoft YaHei", "SimSun", "Noto Sans CJK SC", "WenQuanYi Micro Hei", "Droid Sans Fallback" }.FirstOrDefault(installed.Contains);
            return new Font(name ?? SystemFonts.DefaultFont.FontFamily.Name, 10f);
        }

        /// <summary>
        /// The browser and its only (main) frame.
        /// </summary>
        private sealed class Host : IBrowser, IFrame
        {
            private static int lastIdentifier;
            private readonly ChromiumWebBrowser owner;

            public Host(ChromiumWebBrowser owner)
            {
                this.owner = owner;
                Identifier = Interlocked.Increment(ref lastIdentifier);
            }

            public int Identifier { get; private set; }
            public IFrame MainFrame => this;
            public bool CanGoBack => owner.CanGoBack;
            public bool CanGoForward => owner.CanGoForward;
            public bool IsLoading => owner.IsLoading;
            public bool IsMain => true;
            public string Url => owner.Address;
            public string Name => "";
            public IBrowser Browser => this;

            public void GoBack()
            {
                owner.GoTo(-1);
            }

            public void GoForward()
            {
                owner.GoTo(1);
            }

            public void Reload(bool ignoreCache = false)
            {
                string url;
                lock (owner.sync)
                {
                    url = owner.historyIndex >= 0 ? owner.history[owner.historyIndex] : owner.Address;
                }
                owner.StartLoad(url, false, ignoreCache);
            }

            // Only a real Chromium runs scripts; this stand-in has no script engine and does nothing.
            public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
            {
            }

            public Task<string> GetSourceAsync()
            {
                lock (owner.sync)
                {
                    return Task.FromResult(owner.source);
                }
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// The callbacks handed to handlers: it keeps what the handler asked for.
        /// </summary>
        private sealed class Callback : IBeforeDownloadCallback, IDownloadItemCallback, IRunContextMenuCallback
        {
            public ChromiumWebBrowser Browser;
            public string Path;
            public bool ShowDialog;
            public bool Cancelled;
            public bool IsDisposed { get; private set; }

            public void Continue(string downloadPath, bool showDialog)
            {
                Path = downloadPath ?? "";
                ShowDialog = showDialog;
            }

            public void Continue(CefMenuCommand commandId, CefEventFlags eventFlags)
            {
                Browser?.Execute(commandId);
            }

            /// <summary>
            /// Here this only sets a flag, which nothing reads for a context menu; in CefSharp it
            /// dismisses the menu.
            /// </summary>
            public void Cancel()
            {
                Cancelled = true;
            }

            public void Dispose()
            {
                IsDisposed = true;
            }
        }

        private sealed class MenuModel : IMenuModel
        {
            private readonly List<KeyValuePair<CefMenuCommand, string>> items = new List<KeyValuePair<CefMenuCommand, string>>();
            public int Count => items.Count;

            public bool Clear()
            {
                items.Clear();
                return true;
            }

            public bool AddItem(CefMenuCommand commandId, string label)
            {
                items.Add(new KeyValuePair<CefMenuCommand, string>(commandId, label));
                return true;
            }

            public CefMenuCommand GetCommandIdAt(int index)
            {
                return index >= 0 && index < items.Count ? items[index].Key : CefMenuCommand.NotFound;
            }

            public string GetLabelAt(int index)
            {
                return index >= 0 && index < items.Count ? items[index].Value : "";
            }
        }

        private sealed class MenuParams : IContextMenuParams
        {
            public int XCoord { get; set; }
            public int YCoord { get; set; }
            public string LinkUrl { get; set; }
            public string PageUrl { get; set; }
        }

        private sealed class PopupArguments : IPopupFeatures, IWindowInfo, IBrowserSettings
        {
        }
    }
}
