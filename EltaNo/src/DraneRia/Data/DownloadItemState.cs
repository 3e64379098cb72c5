namespace DraneRia.Data
{
    public class DownloadItemState
    {
        public DownloadState State { get; set; }
    }
}
