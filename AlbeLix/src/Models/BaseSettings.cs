using System.IO;
using AlbeLix.Helper;
using AlbeLix.Interfaces;

namespace AlbeLix.Models
{
    /// <summary>
    /// Common window and update settings stored as JSON at SettingsPath.
    /// </summary>
    public class BaseSettings : ISettings
    {
        /// <summary>
        /// Static, so saves and loads of every settings instance and subclass are serialised
        /// against each other.
        /// </summary>
        protected static readonly object Lock = new object();
        protected string SettingsPath;

        public string Language { get; set; }

        public bool IsAutomaticUpdateEnabled { get; set; } = true;

        public double Version { get; set; }

        public double? MainWindowWidth { get; set; }

        public double? MainWindowHeight { get; set; }

        public double? MainWindowLeft { get; set; }

        public double? MainWindowTop { get; set; }

        public bool IsMainWindowMaximized { get; set; }

        public bool IsExpired { get; set; }

        /// <summary>
        /// The parameterless constructor leaves the path null; it is for the deserializer, and Load
        /// then assigns the path.
        /// </summary>
        public BaseSettings(string path)
        {
            SettingsPath = path;
        }

        public BaseSettings()
        {
        }

        public virtual void Save()
        {
            lock (Lock)
            {
                SerializationHelper.JsonSerializeToFile(this, SettingsPath);
            }
        }

        /// <summary>
        /// Returns null when the file is absent. The path is reattached so a later Save writes back
        /// to the same file.
        /// </summary>
        public static BaseSettings Load(string filePath)
        {
            lock (Lock)
            {
                if (File.Exists(filePath))
                {
                    var settings = SerializationHelper.JsonDeserializeFromFile<BaseSettings>(filePath);
                    if (settings != null)
                    {
                        settings.SettingsPath = filePath;
                    }

                    return settings;
                }

                return null;
            }
        }

        /// <summary>
        /// Use this for subclasses so their extra properties are read; the non-generic load only
        /// fills BaseSettings fields.
        /// </summary>
        public static T Load<T>(string filePath) where T : BaseSettings
        {
            lock (Lock)
            {
                if (File.Exists(filePath))
                {
                    var settings = SerializationHelper.JsonDeserializeFromFile<T>(filePath);
                    if (settings != null)
                    {
                        settings.SettingsPath = filePath;
                    }

                    return settings;
                }

                return null;
            }
        }
    }
}
