namespace SollaVan.Model.Analytics
{
    /// <summary>
    /// Forwards identification to the remote service given at construction.
    /// </summary>
    public class AnalyticsManager : SollaVan.Model.Analytics.Interfaces.IAnalyticsManager

    {
        private SollaVan.Model.Analytics.Remote.Interfaces.IRemoteAnalyticsService _remoteAnalyticsService;

        public AnalyticsManager(SollaVan.Model.Analytics.Remote.Interfaces.IRemoteAnalyticsService remoteAnalyticsService)
        {
            _remoteAnalyticsService = remoteAnalyticsService;
        }

        public void Identify(string userEmail)
        {
            _remoteAnalyticsService.Identify(userEmail);
        }

        /// <summary>
        /// Does nothing with the command or parameters it receives.
        /// </summary>
        public void Track(string command, string[] parameters)
        {
        }
    }
}
