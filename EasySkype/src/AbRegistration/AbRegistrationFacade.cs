using AbDefault;
using AlbeLix.Helper;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration.Local;

namespace AbRegistration
{
    public static class AbRegistrationFacade
    {
        /// <summary>
        /// The email of the user registered for the running app, in the company folder that
        /// telemetry shares; null when nobody is registered.
        /// </summary>
        public static string GetUserEmail()
        {
            var folder = ApplicationPathHelper.GetCompanyLocalAppDataPath(AbstractApplication.AppInformation.CompanyName);
            return new LocalRegistrationService(new LocalRegistrationEndpoint(folder), new RegistrationTimeProvider()).GetLocalUser()?.Email;
        }
    }
}
