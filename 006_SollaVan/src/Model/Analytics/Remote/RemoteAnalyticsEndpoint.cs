using SollaVan.Model.Analytics.Remote.Interfaces;

namespace SollaVan.Model.Analytics.Remote
{
    /// <summary>
    /// Implements IRemoteAnalyticsEndpoint with no members.
    /// </summary>
    public class RemoteAnalyticsEndpoint : IRemoteAnalyticsEndpoint
    {
    }
}
