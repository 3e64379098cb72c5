using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using DraneRia.Data;

namespace DraneRia.Core
{
    /// <summary>
    /// Downloads one file over HTTP, reporting progress, and raises Stopped with Finished,
    /// NotFound (404), NotReachable (no connection) or Error.
    /// </summary>
    public class DownloadItem : IDownloadItem
    {
        private static readonly HttpClient Client = new HttpClient();

        public DownloadItem(DownloadItemData downloadData)
        {
            DownloadData = downloadData;
        }

        public event DownloadItemEventHandler Stopped;

        public DownloadItemState State { get; } = new DownloadItemState();

        public DownloadItemData DownloadData { get; }

        public async Task DownloadAsync(DownloadProgressHandler progress)
        {
            State.State = DownloadState.Downloading;
            try
            {
                Directory.CreateDirectory(DownloadData.FileDirectory);
                var existing = DownloadData.Resumable && File.Exists(DownloadData.FileDestination) ? new FileInfo(DownloadData.FileDestination).Length : 0;
                var request = new HttpRequestMessage(HttpMethod.Get, DownloadData.Uri);
                if (existing > 0)
                {
                    request.Headers.Range = new RangeHeaderValue(existing, null);
                }

                using (var response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        End(DownloadState.NotFound);
                        return;
                    }

                    response.EnsureSuccessStatusCode();
                    var append = response.StatusCode == HttpStatusCode.PartialContent;
                    var done = append ? existing : 0;
                    var size = done + (response.Content.Headers.ContentLength ?? 0);
                    using (var source = await response.Content.ReadAsStreamAsync())
                    using (var target = new FileStream(DownloadData.FileDestination, append ? FileMode.Append : FileMode.Create))
                    {
                        var buffer = new byte[81920];
                        int read;
                        while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await target.WriteAsync(buffer, 0, read);
                            done += read;
                            progress?.Invoke(this, size, done);
                        }
                    }
                }

                End(DownloadState.Finished);
            }
            catch (HttpRequestException e) when (e.StatusCode == null)
            {
                End(DownloadState.NotReachable);
            }
            catch (Exception)
            {
                End(DownloadState.Error);
            }
        }

        private void End(DownloadState state)
        {
            State.State = state;
            Stopped?.Invoke(this, EventArgs.Empty);
        }
    }
}
