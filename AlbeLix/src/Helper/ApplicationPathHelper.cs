using System;
using System.IO;
using AlbeLix.Models;

namespace AlbeLix.Helper
{
    /// <summary>
    /// Folders below the user's local application data; each is created when asked for.
    /// </summary>
    public static class ApplicationPathHelper
    {
        public static string GetCompanyLocalAppDataPath(string companyName)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string GetApplicationLocalAppDataPath(AppInformation appInformation)
        {
            var path = Path.Combine(GetCompanyLocalAppDataPath(appInformation.CompanyName), appInformation.AppName);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
