/*
 * Contract for telling a remote analytics backend which user, by email, is active.
 */
namespace SollaVan.Model.Analytics.Remote.Interfaces
{
    public interface IRemoteAnalyticsService
    {
        void Identify(string userEmail);
    }
}
