using System.Collections.Generic;
using System.Threading.Tasks;
using AlbeLix.Helper;
using SollaVan.Model.Analytics.Remote.Interfaces;

namespace SollaVan.Model.Analytics.Remote
{
    /// <summary>
    /// Sends the user's email to the analytics server's identify route; a failed request throws.
    /// </summary>
    public class RemoteAnalyticsEndpoint : IRemoteAnalyticsEndpoint
    {
        private static string Api => SollaVanFacade.AnalyticsHost + "/identify";

        public void Identify(string userEmail)
        {
            var queryParams = new Dictionary<string, string>() { { "email", userEmail } };
            // Request timeout is 15 seconds, as the promo tag tracker's.
            Task.Run(() => InternetHelper.GetRequest(Api, queryParams, 15 * 1000)).GetAwaiter().GetResult();
        }
    }
}
