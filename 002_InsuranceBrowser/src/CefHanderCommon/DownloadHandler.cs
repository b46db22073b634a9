/*
 * Sends every download to a save dialog prefilled with the user's Downloads folder and the page's
 * suggested file name, and ignores progress updates.
 */
using System;
using System.IO;
using CefSharp;

namespace InsuranceBrowser.CefHanderCommon
{
    /// <summary>
    /// 下载: 询问保存位置 (默认为下载文件夹) 后保存
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        public void OnBeforeDownload(IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            // Passing true shows the dialog, so the user can still change the path; the download
            // only starts once Continue is called.
            callback.Continue(Path.Combine(folder, downloadItem.SuggestedFileName), true);
        }

        /// <summary>
        /// Left empty, so nothing tracks progress or completion.
        /// </summary>
        public void OnDownloadUpdated(IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
        }
    }
}
