/*
 * Implements IAnalyticsManager by passing each Identify call unchanged to the remote analytics
 * service given to the constructor. Track has an empty body.
 */
using SollaVan.Model.Analytics.Interfaces;
using SollaVan.Model.Analytics.Remote.Interfaces;

namespace SollaVan.Model.Analytics
{
    public class AnalyticsManager : IAnalyticsManager

    {
        private IRemoteAnalyticsService _remoteAnalyticsService;

        public AnalyticsManager(IRemoteAnalyticsService remoteAnalyticsService)
        {
            _remoteAnalyticsService = remoteAnalyticsService;
        }

        public void Identify(string userEmail)
        {
            _remoteAnalyticsService.Identify(userEmail);
        }

        public void Track(string command, string[] parameters)
        {
        }
    }
}
