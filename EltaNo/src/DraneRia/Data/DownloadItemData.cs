using System;
using System.IO;

namespace DraneRia.Data
{
    /// <summary>
    /// What to download and where to: FileDestination is FileName inside FileDirectory.
    /// </summary>
    public class DownloadItemData
    {
        public DownloadItemData(Uri uri, string fileDirectory, string fileName, bool resumable)
        {
            Uri = uri;
            FileDirectory = fileDirectory;
            FileName = fileName;
            Resumable = resumable;
        }

        public Uri Uri { get; }

        public string FileDirectory { get; }

        public string FileName { get; }

        /// <summary>
        /// When set, a part already on disk is continued with a range request.
        /// </summary>
        public bool Resumable { get; }

        public string FileDestination => Path.Combine(FileDirectory, FileName);
    }
}
