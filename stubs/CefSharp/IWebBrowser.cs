// Stand-in for CefSharp (Chromium), which cannot run here: the browser interfaces and event arguments.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// Exposes only two events here, while CefSharp's IWebBrowser also raises FrameLoadStart,
    /// LoadError, ConsoleMessage and StatusMessage.
    /// </summary>
    public interface IWebBrowser : IDisposable
    {
        event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        IDownloadHandler DownloadHandler { get; set; }
        IContextMenuHandler MenuHandler { get; set; }
        IKeyboardHandler KeyboardHandler { get; set; }
        ILifeSpanHandler LifeSpanHandler { get; set; }
        string Address { get; }
        bool IsLoading { get; }
        bool CanGoBack { get; }
        bool CanGoForward { get; }
        void Load(string url);
        void RegisterJsObject(string name, object objectToBind, BindingOptions options = null);
        IBrowser GetBrowser();
    }

    /// <summary>
    /// Lacks StopLoad, GetHost and frame lookup by name or identifier, which CefSharp's IBrowser
    /// provides.
    /// </summary>
    public interface IBrowser : IDisposable
    {
        int Identifier { get; }
        IFrame MainFrame { get; }
        bool CanGoBack { get; }
        bool CanGoForward { get; }
        bool IsLoading { get; }
        void GoBack();
        void GoForward();
        void Reload(bool ignoreCache = false);
    }

    /// <summary>
    /// CefSharp's IFrame also offers EvaluateScriptAsync and LoadUrl, while only fire-and-forget
    /// script execution and source reading exist here.
    /// </summary>
    public interface IFrame : IDisposable
    {
        bool IsMain { get; }
        string Url { get; }
        string Name { get; }
        IBrowser Browser { get; }
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
        Task<string> GetSourceAsync();
    }

    public class BindingOptions
    {
        public BindingOptions()
        {
            CamelCaseJavascriptNames = true;
        }

        public bool CamelCaseJavascriptNames { get; set; }
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(IBrowser browser, string address)
        {
            Browser = browser;
            Address = address;
        }

        public IBrowser Browser { get; private set; }
        public string Address { get; private set; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool canGoBack, bool canGoForward, bool isLoading)
        {
            Browser = browser;
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
            IsLoading = isLoading;
        }

        public IBrowser Browser { get; private set; }
        public bool CanGoBack { get; private set; }
        public bool CanGoForward { get; private set; }
        public bool IsLoading { get; private set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
            HttpStatusCode = httpStatusCode;
        }

        public IBrowser Browser { get; private set; }
        public IFrame Frame { get; private set; }
        public string Url { get; private set; }
        public int HttpStatusCode { get; private set; }
    }
}
