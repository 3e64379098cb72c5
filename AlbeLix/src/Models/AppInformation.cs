using System.Collections.Generic;
using System.Globalization;

namespace AlbeLix.Models
{
    /// <summary>
    /// App metadata and feature switches; Features is created up front so it is never null after
    /// construction.
    /// </summary>
    public class AppInformation
    {
        public AppInformation()
        {
            this.Features = new Features();
        }

        public Features Features { get; set; }

        public int AppId { get; set; }
     
        public string AppName { get; set; }

        public double Version { get; set; }

        public string PromoTag { get; set; }

        public string Title { get; set; }

        public string CompanyName { get; set; }

        public int Year { get; set; }

        public double Price { get; set; }
      
        public string BuildNumber { get; set; }

        public string BuildId { get; set; }

        public Purpose Purpose { get; set; }

        public string ProVersionAppender { get; set; }

        public string SetupAppId { get; set; }

        public bool DebugMode { get; set; }

        public bool XamlDebugMode { get; set; }

        /// <summary>
        /// Always shows a decimal part: 3 gives "3.0", 3.5 gives "3.5". Invariant culture keeps a
        /// dot separator whatever the locale.
        /// </summary>
        public string VersionString => (this.Version % 1 == 0) ? 
            this.Version.ToString(CultureInfo.InvariantCulture) + ".0" :
            this.Version.ToString(CultureInfo.InvariantCulture);
        
        public Dictionary<string, string> AdditionalParameters { get; } = new Dictionary<string, string>();
        
        /// <summary>
        /// Features is copied; AdditionalParameters stays shared with the original because
        /// MemberwiseClone copies the reference.
        /// </summary>
        public AppInformation DeepCopy()
        {
            AppInformation copiedInfo = (AppInformation) this.MemberwiseClone();
            copiedInfo.Features = this.Features.DeepCopy();
            return copiedInfo;
        }
    }
}
