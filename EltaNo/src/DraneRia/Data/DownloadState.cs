namespace DraneRia.Data
{
    public enum DownloadState
    {
        Downloading,
        Stopped,
        Error,
        Finished,
        NotReachable,
        ChecksumError,
        NotFound
    }
}
