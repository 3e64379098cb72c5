namespace EltaNo.Model.Enums
{
    public enum UpdateDownloadState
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
