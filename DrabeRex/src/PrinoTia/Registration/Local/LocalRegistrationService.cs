using PrinoTia.Model.Models;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration.Local.Interfaces;

namespace PrinoTia.Model.Registration.Local
{
    public class LocalRegistrationService : ILocalRegistrationService
    {
        private readonly LocalRegistrationEndpoint _endpoint;
        private readonly RegistrationTimeProvider _timeProvider;

        public LocalRegistrationService(LocalRegistrationEndpoint endpoint, RegistrationTimeProvider timeProvider)
        {
            _endpoint = endpoint;
            _timeProvider = timeProvider;
        }

        public User GetLocalUser()
        {
            return _endpoint.Read();
        }

        public void SetLocalUser(User user)
        {
            _endpoint.Write(user);
        }
    }
}
