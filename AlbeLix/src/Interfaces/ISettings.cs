namespace AlbeLix.Interfaces
{
    /// <summary>
    /// Marks a settings object that is stored and loaded as a whole.
    /// </summary>
    public interface ISettings
    {
    }
}
