/*
 * Settings screen view model that passes the application's info, settings, log, language and the
 * registered user's email to the shared base class.
 */
using AbDefault;
using AbDefault.ViewModel.ViewModels.Settings;
using LordaNia;
using AbRegistration;

namespace EasySkype.ViewModel.ViewModels
{
    public class SettingsViewModel : SettingsViewModelBase
    {
        public SettingsViewModel()
            : base(AbstractApplication.AppInformation, App.Settings, AbstractApplication.Log, AbstractApplication.Language, AbRegistrationFacade.GetUserEmail())
        {
        }
    }
}
