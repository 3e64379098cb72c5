using System.Globalization;
using System.IO;
using System.Windows;
using AbDefault;
using AlbeLix.Helper;
using AlbeLix.Models;
using CytaLin;
using DrabeRex;
using EasySkype.Model;
using EasySkype.View.Windows;

namespace EasySkype
{
    /// <summary>
    /// The contact list's start: logger, app information, settings, language and telemetry, then
    /// the main window.
    /// </summary>
    public partial class App : AbstractApplication
    {
        public static AppSettings Settings { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            AppInformation = new AppInformation { AppId = 1, AppName = "EasySkype", Title = "EasySkype", CompanyName = "EasySkype", Version = 1.0 };
            var folder = ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation);
            Log = new FileLog(Path.Combine(folder, "EasySkype.log"));

            var settingsPath = Path.Combine(folder, "Settings.json");
            Settings = AppSettings.Load(settingsPath);
            if (Settings == null)
            {
                Settings = new AppSettings(settingsPath);
                Settings.Save();
            }

            Language = new LordaNia.Language(Settings.Language, Log);
            DrabeRexFacade.Compose(AppInformation, CultureInfo.CurrentUICulture, 100, Log);

            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
