/*
 * Holds process-wide update settings: the remote host, the update token, and each app's download
 * folder under common application data.
 */
using System;
using System.IO;
using AlbeLix.Models;

namespace EltaNo
{
    public static class EltaNoFacade
    {
        /// <summary>
        /// Builds CommonApplicationData/CompanyName/AppName/Download from the given app
        /// information, without creating the folder on disk.
        /// </summary>
        public static string GetDownloadDirectory(AppInformation appInformation) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appInformation.CompanyName, appInformation.AppName, "Download");

        public static string UpdateToken = "YOUR_UPDATE_TOKEN";
        public static string RemoteUpdateHost = "https://updates.example/v1";
    }
}
