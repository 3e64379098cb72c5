/*
 * Contract for identifying the user by email and for tracking a command with its parameters.
 */
namespace SollaVan.Model.Analytics.Interfaces
{
    public interface IAnalyticsManager
    {
        void Identify(string userEmail);
        void Track(string command, string[] parameters);
    }
}
