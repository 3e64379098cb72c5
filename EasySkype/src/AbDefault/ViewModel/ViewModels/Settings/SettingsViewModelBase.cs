using AlbeLix.Models;
using AlbeLix.ViewModels;
using CytaLin.Commons.Interfaces;
using LordaNia.ViewModels;

namespace AbDefault.ViewModel.ViewModels.Settings
{
    /// <summary>
    /// What the settings screen shows: the app's name and version, the registered email and the
    /// language, whose change is kept in the settings.
    /// </summary>
    public class SettingsViewModelBase : BaseViewModel
    {
        public SettingsViewModelBase(AppInformation appInformation, BaseSettings settings, ICytaLin logger, LordaNia.Language language, string userEmail)
        {
            AppName = appInformation.Title ?? appInformation.AppName;
            Version = appInformation.VersionString;
            UserEmail = userEmail;
            LanguageViewModel = new LanguageViewModel(logger, language);
            language.LanguageChanged += newLanguage =>
            {
                settings.Language = newLanguage?.LanguageName;
                settings.Save();
            };
        }

        public string AppName { get; }

        public string Version { get; }

        public string UserEmail { get; }

        public LanguageViewModel LanguageViewModel { get; }
    }
}
