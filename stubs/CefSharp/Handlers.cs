// Stand-in for CefSharp (Chromium), which cannot run here: the handler interfaces the product implements.
using System;

namespace CefSharp
{
    public enum CefMenuCommand
    {
        NotFound = -1,
        Back = 100,
        Forward = 101,
        Reload = 102,
        ReloadNoCache = 103,
        StopLoad = 104,
        Undo = 110,
        Redo = 111,
        Cut = 112,
        Copy = 113,
        Paste = 114,
        Delete = 115,
        SelectAll = 116,
        Find = 130,
        Print = 131,
        ViewSource = 132,
        CustomFirst = 26500,
        CustomLast = 28500
    }

    [Flags]
    public enum CefEventFlags : uint
    {
        None = 0,
        CapsLockOn = 1 << 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3,
        LeftMouseButton = 1 << 4,
        MiddleMouseButton = 1 << 5,
        RightMouseButton = 1 << 6,
        CommandDown = 1 << 7,
        NumLockOn = 1 << 8,
        IsKeyPad = 1 << 9,
        IsLeft = 1 << 10,
        IsRight = 1 << 11
    }

    public enum KeyType
    {
        RawKeyDown = 0,
        KeyDown,
        KeyUp,
        Char
    }

    public enum WindowOpenDisposition
    {
        Unknown,
        CurrentTab,
        SingletonTab,
        NewForegroundTab,
        NewBackgroundTab,
        NewPopup,
        NewWindow,
        SaveToDisk,
        OffTheRecord,
        IgnoreAction
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
        void OnDownloadUpdated(IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    /// <summary>
    /// Carries only eight properties, while CefSharp's DownloadItem also reports, among others, Id,
    /// IsCancelled, PercentComplete and CurrentSpeed.
    /// </summary>
    public class DownloadItem
    {
        public string Url { get; set; }
        public string SuggestedFileName { get; set; }
        public string FullPath { get; set; }
        public bool IsComplete { get; set; }
        public bool IsInProgress { get; set; }
        public long TotalBytes { get; set; }
        public long ReceivedBytes { get; set; }
        public string MimeType { get; set; }
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Cancel();
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    /// <summary>
    /// Only counting, clearing, adding and reading items exist here, while CefSharp's menu model
    /// also handles separators, removal, check states and submenus.
    /// </summary>
    public interface IMenuModel
    {
        int Count { get; }
        bool Clear();
        bool AddItem(CefMenuCommand commandId, string label);
        CefMenuCommand GetCommandIdAt(int index);
        string GetLabelAt(int index);
    }

    public interface IContextMenuParams
    {
        int XCoord { get; }
        int YCoord { get; }
        string LinkUrl { get; }
        string PageUrl { get; }
    }

    public interface IRunContextMenuCallback : IDisposable
    {
        void Continue(CefMenuCommand commandId, CefEventFlags eventFlags);
        void Cancel();
    }

    public interface IKeyboardHandler
    {
        bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
        bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);
        void OnAfterCreated(IWebBrowser browserControl, IBrowser browser);
        bool DoClose(IWebBrowser browserControl, IBrowser browser);
        void OnBeforeClose(IWebBrowser browserControl, IBrowser browser);
    }

    /// <summary>
    /// This interface, like IWindowInfo and IBrowserSettings below, has no members, while
    /// CefSharp's carries the popup's requested position and size.
    /// </summary>
    public interface IPopupFeatures
    {
    }

    public interface IWindowInfo
    {
    }

    public interface IBrowserSettings
    {
    }
}
