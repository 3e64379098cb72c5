using EltaNo.Model.Enums;

namespace EltaNo.Model.Models
{
    public class UpdateDownloadEventData
    {
        public string FileName { get; set; }

        public string FileDestination { get; set; }

        public string FileDirectory { get; set; }

        public long DownloadProgress { get; set; }

        public long DownloadSize { get; set; }

        public string LocalizedErrorMessage { get; set; }

        public UpdateDownloadState UpdateDownloadState { get; set; }
    }
}
