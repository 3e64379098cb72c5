/*
 * Persisted application settings that add two advertisement fields to BaseSettings.
 */
using AlbeLix.Models;

namespace EasySkype.Model
{
    public class AppSettings : BaseSettings
    {
        public AppSettings(string path) : base(path)
        {
        }

        public AppSettings()
        {

        }

        
        /// <summary>
        /// Null until MainViewModel's rotation first picks 1 or 2, and alternated on each start
        /// after that.
        /// </summary>
        public int? LastAdvertisement;

        /// <summary>
        /// Read by MainViewModel, where 1 fixes the prevention banner, 2 fixes the YSD banner and
        /// any other value enables rotation.
        /// </summary>
        public int AdvertisementToShow;


        public static AppSettings Load(string filePath)
        {
            return Load<AppSettings>(filePath);
        }
    }
}
