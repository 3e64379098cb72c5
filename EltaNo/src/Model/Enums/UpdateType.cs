namespace EltaNo.Model.Enums
{
    /// <summary>
    /// DirectDownload: the app downloads the update itself; Redirect: the user gets it by hand.
    /// </summary>
    public enum UpdateType
    {
        DirectDownload,
        Redirect
    }
}
