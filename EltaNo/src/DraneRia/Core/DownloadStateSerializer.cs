using System;
using System.IO;
using DraneRia.Data;
using Newtonsoft.Json;

namespace DraneRia.Core
{
    /// <summary>
    /// Saves what a download needs to be taken up again, and makes a new item from it.
    /// </summary>
    public static class DownloadStateSerializer
    {
        private class SavedState
        {
            public Uri Uri { get; set; }
            public string FileDirectory { get; set; }
            public string FileName { get; set; }
            public bool Resumable { get; set; }
        }

        public static void Serialize(IDownloadItem item, string path)
        {
            var data = item.DownloadData;
            File.WriteAllText(path, JsonConvert.SerializeObject(new SavedState { Uri = data.Uri, FileDirectory = data.FileDirectory, FileName = data.FileName, Resumable = data.Resumable }));
        }

        public static IDownloadItem Deserialize(string path)
        {
            var state = JsonConvert.DeserializeObject<SavedState>(File.ReadAllText(path));
            return new DownloadItem(new DownloadItemData(state.Uri, state.FileDirectory, state.FileName, state.Resumable));
        }
    }
}
