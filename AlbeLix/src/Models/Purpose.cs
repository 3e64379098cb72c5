namespace AlbeLix.Models
{
    /// <summary>
    /// What a build of an app is for; sent by name with telemetry and update requests.
    /// </summary>
    public enum Purpose
    {
        Release,
        Beta,
        Test
    }
}
