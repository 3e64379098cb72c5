using PrinoTia.Model.Models;

namespace PrinoTia.Model.Registration.Local.Interfaces
{
    public interface ILocalRegistrationService
    {
        /// <summary>
        /// Null when nobody is registered.
        /// </summary>
        User GetLocalUser();

        void SetLocalUser(User user);
    }
}
