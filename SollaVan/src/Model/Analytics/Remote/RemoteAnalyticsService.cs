/*
 * Forwards Identify to a RemoteAnalyticsEndpoint that it creates itself, so each instance has its
 * own endpoint and none can be passed in.
 */
using SollaVan.Model.Analytics.Remote.Interfaces;

namespace SollaVan.Model.Analytics.Remote
{
    /// <summary>
    /// Hands identification to the remote analytics endpoint.
    /// </summary>
    public class RemoteAnalyticsService : IRemoteAnalyticsService
    {
        private readonly IRemoteAnalyticsEndpoint _remoteAnalyticsEndpoint = new RemoteAnalyticsEndpoint();

        public void Identify(string userEmail)
        {
            _remoteAnalyticsEndpoint.Identify(userEmail);
        }
    }
}
