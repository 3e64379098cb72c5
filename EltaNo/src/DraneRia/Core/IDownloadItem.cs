using System;
using System.Threading.Tasks;
using DraneRia.Data;

namespace DraneRia.Core
{
    public delegate void DownloadItemEventHandler(IDownloadItem sender, EventArgs args);

    /// <summary>
    /// Progress: the item, the content size and the bytes downloaded so far.
    /// </summary>
    public delegate void DownloadProgressHandler(IDownloadItem sender, long contentSize, long downloadedBytes);

    public interface IDownloadItem
    {
        /// <summary>
        /// Raised once the download has ended; State tells how.
        /// </summary>
        event DownloadItemEventHandler Stopped;

        DownloadItemState State { get; }

        DownloadItemData DownloadData { get; }

        Task DownloadAsync(DownloadProgressHandler progress);
    }
}
