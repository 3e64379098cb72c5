/*
 * Builds the path of the contacts JSON file inside the application's local app-data folder.
 */
using System.IO;
using AlbeLix.Helper;
using AbDefault;

namespace EasySkype.Model
{
    public class PathHelper
    {
        private const string ContactFileName = "Contacts.json";

        public static string ContactFilePath
        {
            get
            {
                // Recomputed on every access, and existence is not checked here.
                return Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation), ContactFileName);
            }
        }
    }
}
