using SollaVan.Model.Analytics.Remote.Interfaces;

namespace SollaVan.Model.Analytics.Remote
{
    /// <summary>
    /// Identify accepts the email and performs no action.
    /// </summary>
    public class RemoteAnalyticsService : IRemoteAnalyticsService
    {

        public void Identify(string userEmail)
        {
        }
    }
}
